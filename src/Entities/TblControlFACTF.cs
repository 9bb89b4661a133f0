/*
 * Holds six integer counters for invoice control, covering observations, counter data, log entries
 * and kardex movements and folios. All default to zero.
 */
namespace Model.Entities
{
	public class TblControlFACTF
	{

		public int UltimaClaveObservacion { get; set; }

		public int UltimoDatoMostrador { get; set; }

		public int UltimaClaveBita { get; set; }

		public int UltimoMovimientoKardex { get; set; }

		public int UltimoFolioObservacionKardex { get; set; }

		public int UltimoFolioKardex { get; set; }

	}
}
