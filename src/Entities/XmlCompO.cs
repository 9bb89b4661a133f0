/*
 * Packages a purchase document of the COMPO kind with a header and line items but no kardex
 * movement list. IsCancelacion starts false explicitly. UUID is built by setUUID from the branch
 * number and a fresh GUID, and is null before that call.
 */
using System;
using System.Collections.Generic;
namespace Model.Entities
{
	public class XmlCompO
	{
		public XmlCompO() {
			Partidas = new List<PAR_COMPO> ();
			IsCancelacion = false;
		}
        public void setUUID(string numeroSucursal) {
            NumeroSucursal = numeroSucursal;
            // For branch "5", the identifier is "5" directly followed by the GUID text.
            this.UUID = String.Format("{0}{1}", this.NumeroSucursal, Guid.NewGuid().ToString());
        }
		public COMPO Header { get;set;}
		public List<PAR_COMPO> Partidas { get; set; }
        public string NumeroSucursal { get; set; }
        public string UUID { get; set; }
		public bool IsCancelacion { get; set; }
    }
}
