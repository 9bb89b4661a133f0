/*
 * Packages a purchase document of the COMPD kind: a header, line items and kardex movements, with
 * both lists created empty. Calling setUUID stores the branch and generates a branch-prefixed
 * unique identifier. UUID is null before that call.
 */
using System;
using System.Collections.Generic;
namespace Model.Entities
{
	public class XmlCompD
	{
		public XmlCompD() {
			Partidas = new List<PAR_COMPD> ();
			Minves = new List<KardexSae7> ();
		}
		public void setUUID(string numeroSucursal) {
			NumeroSucursal = numeroSucursal;
			// Joins the branch number and a fresh GUID with no separator, so repeated calls give
			// different identifiers.
			this.UUID = String.Format ("{0}{1}", this.NumeroSucursal, Guid.NewGuid ().ToString ());
		}
		public COMPD Header { get;set;}
		public List<PAR_COMPD> Partidas { get; set; }
		public List<KardexSae7> Minves { get;set;}
		public string NumeroSucursal { get; set; }
		public string UUID { get; set; }
		public bool IsCancelacion { get; set; }
	}
}
