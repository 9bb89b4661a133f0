/*
 * Document header data; the constructor sets strings to empty, amounts and ClaveObservacion to
 * zero, and both dates to the current local time, each from its own DateTime.Now read.
 */
using System;

namespace Model.Entities
{
	public class Remision
	{
		public Remision()
		{
			Tipo = "";
			Clave = "";
			Cliente = "";
			NombreCliente = "";
			Estatus = "";
			SuPedido = "";
			FechaElaboracion = DateTime.Now;
			FechaCancelacion = DateTime.Now;
			Subtotal = 0f;
			Iva = 0f;
			Descuento = 0f;
			Condicion = "";
			ClaveObservacion = 0; 
		}
		public string Tipo { get; set; }
		public string Clave { get; set; }
		public string Cliente { get; set; }
		public string NombreCliente { get; set; }
		public string Estatus { get; set; }
		public string SuPedido { get; set; }
		public DateTime FechaElaboracion { get; set; }
		public DateTime FechaCancelacion { get; set; }
		public float Subtotal { get; set; }
		public float Iva { get; set; }
		public float Descuento { get; set; }
		public string Condicion { get; set; }
		/// <summary>
		/// ClaveObservacion, Importe and NombreVendedor have internal setters, so only code in this
		/// assembly can assign them; the constructor leaves Importe at 0 and NombreVendedor null.
		/// </summary>
		public int ClaveObservacion { get; internal set; }

		public float Importe { get; internal set; }

		public string NombreVendedor { get; internal set; }
	}
}
