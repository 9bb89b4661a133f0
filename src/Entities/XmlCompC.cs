/*
 * Packages a purchase document for transfer: a header, its line items and kardex movements. The
 * line and movement lists start empty, and Header stays null until assigned. setUUID records the
 * branch and builds UUID from it, so UUID stays null until setUUID is called.
 */
using System;
using System.Collections.Generic;
namespace Model.Entities
{
	public class XmlCompC
	{
		public XmlCompC() {
			Partidas = new List<PAR_COMPC> ();
			Minves = new List<KardexSae7> ();
		}
        public void setUUID(string numeroSucursal) {
            NumeroSucursal = numeroSucursal;
			// Prefixes the branch number to a new GUID: branch "16" gives "16" followed by the
			// 36-character GUID text. Each call produces a new value.
			this.UUID = String.Format ("{0}{1}", this.NumeroSucursal, Guid.NewGuid ().ToString ());
		}
		public COMPC Header { get;set;}
		public List<KardexSae7> Minves { get;set;}
		public List<PAR_COMPC> Partidas { get; set; }
        public string NumeroSucursal { get; set; }
        public string UUID { get; set; }
		public bool IsCancelacion { get; set; }
    }
}
