/*
 * Packages an FACTF document with its header, line items and kardex movements. Both lists are
 * created empty. Calling setUUID records the branch and sets UUID to the branch number followed by
 * a fresh GUID.
 */
using System;
using System.Collections.Generic;
namespace Model.Entities
{
	public class XmlFactF
	{
		public XmlFactF() {
			Partidas = new List<PAR_FACTF> ();
			Minves = new List<KardexSae7> ();
		}
		public void setUUID(string numeroSucursal) {
			this.NumeroSucursal = numeroSucursal;
			// For branch "16", UUID becomes "16" followed by the GUID text with no separator.
			this.UUID = String.Format ("{0}{1}", this.NumeroSucursal, Guid.NewGuid ().ToString ());
		}
		public FACTF Header { get;set;}
		public List<PAR_FACTF> Partidas { get; set; }
		public List<KardexSae7> Minves { get; set; }
		public string NumeroSucursal { get; set; }
		public string UUID { get; set; }
		public bool IsCancelacion { get; set; }
	}
}
