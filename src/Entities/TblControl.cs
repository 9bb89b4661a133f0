/*
 * Tracks consecutive counters for kardex, counter data and log entries. updateConsecutivos
 * advances UltimoFolioKardex by one. The other counters keep their values, and the two string
 * fields start null.
 */
namespace Model.Entities{
	public class TblControl
	{
		public TblControl ()
		{
			UltimoMovimientoKardex = 0;
			UltimoDatoMostrador = 0;
			UltimoFolioKardex = 0;
		}

		/// <summary>
		/// Assigns three counters to themselves and increments UltimoFolioKardex. Calling it twice
		/// from 0 leaves the counter at 2.
		/// </summary>
		public void updateConsecutivos() {
			UltimoDatoMostrador = UltimoDatoMostrador;
			UltimoFolioCveBita = UltimoFolioCveBita;
			UltimoMovimientoKardex = UltimoMovimientoKardex;
			/*
			 * Incrementamos el contador
			 */
			UltimoFolioKardex++;
		}

		public int UltimoMovimientoKardex { get; set;}
		public string UltimoClaveObservacion { get; set; }
		public int UltimoDatoMostrador { get; set;}
		public int UltimoFolioCveBita { get; set;}
		public string UltimoFolioObservacionKardex { get; set; }
		public int UltimoFolioKardex { get; set;}
	}
}
