/*
 * Describes a purchase in a form built for XML serialization, holding header fields and a list of
 * line items. The constructor sets fixed starting values: RowState 4, module "COMP", warehouse
 * "1", currency 1 and exchange rate 1. DescTotal and DescFin are not set and default to 0.
 */
using System.Collections.Generic;

namespace Model.Entities
{
	public class XmlCompra
	{
		public XmlCompra ()
		{
			RowState = 4;
			Clave = "";
			Descuento = 0f;
			Entrega = "";
			Esquema = "";
			Modulo = "COMP";
			// Here the warehouse number is text, while XmlCompraPartida stores it as an integer.
			NumAlma = "1";
			NumeroMoneda = 1;
			Observacion = "";
			SuReferencia = "";
			TipoCambio = 1;
			TotalInd = 0;
			// Starts with no lines, so an unfilled purchase serializes with an empty line list
			// rather than a null one.
			Partidas = new List<XmlCompraPartida> ();
		}
		public int RowState { get; set; }
		public string Clave { get; set; }
		public float Descuento { get; set; }
		public string Entrega { get; set; }
		public string Esquema { get; set; }
		public string Modulo { get; set; }
		public string NumAlma { get; set; }
		public int NumeroMoneda { get; set; }
		public string Observacion { get; set; }
		public string SuReferencia { get; set; }
		public float TipoCambio { get; set; }
		public float TotalInd { get; set; }
		public List<XmlCompraPartida> Partidas { get; set; }
		public float DescTotal { get; set; }
		public float DescFin { get; set; }
	}
}
