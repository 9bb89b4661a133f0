/*
 * Holds extra product data: the Comprador and JefeDepartamento names, MargenTeorico and
 * UnidadEstandar, a FechaAlta timestamp and six discount values. The constructor sets strings to
 * empty, numbers to zero and FechaAlta to the current local time, so a new instance has no null
 * strings.
 */
using System;

namespace Model.Entities {
	/// <summary>
	/// Representa los datos adicionales de un producto.
	/// </summary>
	public class DatosAdicionales {
		public DatosAdicionales(){
			Comprador = "";
			JefeDepartamento = "";
			MargenTeorico = 0;
			UnidadEstandar = 0;
			FechaAlta = DateTime.Now;
			Descuento1 = 0;
			Descuento2 = 0;
			Descuento3 = 0;
			Descuento4 = 0;
			Descuento5 = 0;
			Descuento6 = 0;
		}

		/// <summary>
		/// Returns a new instance with every field copied; the constructor's fresh FechaAlta is
		/// overwritten, so the copy keeps the source's timestamp rather than the time of cloning.
		/// </summary>
		public DatosAdicionales clone()
		{
			DatosAdicionales datos = new DatosAdicionales();
			datos.Comprador = Comprador;
			datos.JefeDepartamento = JefeDepartamento;
			datos.MargenTeorico = MargenTeorico;
			datos.UnidadEstandar = UnidadEstandar;
			datos.FechaAlta = FechaAlta;
			datos.Descuento1 = Descuento1;
			datos.Descuento2 = Descuento2;
			datos.Descuento3 = Descuento3;
			datos.Descuento4 = Descuento4;
			datos.Descuento5 = Descuento5;
			datos.Descuento6 = Descuento6;
			return datos;
		}

		public string Comprador { get; set; }
		public string JefeDepartamento { get; set; }
		public float MargenTeorico { get; set; }
		public float UnidadEstandar { get; set; }
		public DateTime FechaAlta { get; set; }
		public float Descuento1 { get; set; }
		public float Descuento2 { get; set; }
		public float Descuento3 { get; set; }
		public float Descuento4 { get; set; }
		public float Descuento5 { get; set; }
		public float Descuento6 { get; set; }
	}
}
