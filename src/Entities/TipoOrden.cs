/*
 * Holds an order record linked to an SAE order. Its status starts as "PENDIENTE", its date is set
 * to the creation time, and BackOrder is left null, meaning unknown. ReferenciaPortal is not
 * initialized and stays null until set.
 */
using System;

namespace Model.Entities
{
	public class TipoOrden
	{
		public TipoOrden () {
			OrdenSae = "";
			Usuario = "";
			Tipo_Orden = "";
			// Uses local time at construction, so each instance records when it was created unless
			// overwritten.
			FechaOrden = DateTime.Now;
			ReferenciaOrden = "";
			Estatus = "PENDIENTE";
			BackOrder = null;
			Tipo_Pedido = "";
		}

		public string OrdenSae { get; set; }

		public string Usuario { get; set; }

		public string Tipo_Orden { get; set; }

		public string ReferenciaOrden { get; set; }

		public DateTime FechaOrden { get; set; }

		public string ReferenciaPortal { get; set; }

		public string Estatus { get; set; }

		/// <summary>
		/// Nullable so that "not specified" can be told apart from true and false.
		/// </summary>
		public bool? BackOrder  { get; set; }

		public string Tipo_Pedido { get; set; }

	}
}
