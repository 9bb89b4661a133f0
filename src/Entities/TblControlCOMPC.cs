/*
 * Holds four purchase-control counters: last movement, observation key, kardex observation key and
 * folio key. All four start at zero.
 */
namespace Model.Entities{
	public class TblControlCOMPC
	{
		public TblControlCOMPC ()
		{
			UltimoMovimiento = 0;
			ClaveObservacion = 0;
			ClaveObservacionKardex = 0;
			ClaveFolio = 0;
		}
		public int UltimoMovimiento { get; set;}
		public int ClaveObservacion { get; set; }
		public int ClaveObservacionKardex { get; set; }
		public int ClaveFolio { get; set; }
	}
}
