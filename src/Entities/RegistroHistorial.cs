using System;

namespace Model.Entities
{
	public class RegistroHistorial
	{
		/// <summary>
		/// Internal, so outside the assembly records come only from the From factories. Fecha is
		/// the moment of creation and Tipo defaults to AltaProducto.
		/// </summary>
		internal RegistroHistorial()
		{
			Folio = "";
			ClaveForanea = "";
			Usuario = "";
			Fecha = DateTime.Now;
			Tipo = RegistroHistorialTipo.AltaProducto;
		}

		public int Id
		{
			get;
			set;
		}

		public string Folio
		{
			get;
			set;
		}

		//Es la clave a la que hace la relacion.
		//E.g Para ProductoFolio es la clave del producto.
		public string ClaveForanea
		{
			get;
			set;
		}

		public string Usuario
		{
			get;
			set;
		}

		public DateTime Fecha
		{
			get;
			set;
		}

		public RegistroHistorialTipo Tipo
		{
			get;
			set;
		}

		/// <summary>
		/// Crea un nuevo Registro del Historial para un nuevo producto.
		/// </summary>
		/// <returns>Registro de un nuevo producto en el Historial.</returns>
		/// <param name="usuario">Usuario.</param>
		/// <param name="producto">Producto.</param>
		/// <param name="folio">Folio.</param>
		public static RegistroHistorial From(Usuario usuario, Producto producto, FolioProducto folio)
		{
			// Tipo is not set here, so the record keeps the constructor default, AltaProducto.
			RegistroHistorial registro = new RegistroHistorial();
			registro.Usuario = usuario.Name;
			registro.ClaveForanea = producto.DatosGenerales.Clave;
			registro.Folio = folio.Folio.ToString();
			return registro;
		}

		public static RegistroHistorial From(Usuario usuario, OrdenCompra orden)
		{
			// The order folio fills both ClaveForanea and Folio.
			RegistroHistorial registro = new RegistroHistorial();
			registro.Usuario = usuario.Name;
			registro.ClaveForanea = orden.Folio.ToString();
			registro.Folio = orden.Folio.ToString();
			registro.Tipo = RegistroHistorialTipo.OrdenCompra;
			return registro;
		}

		public static RegistroHistorial From(Usuario usuario, ProductoCambioPrecio cambioPrecio, FolioCambioPrecio folio)
		{
			// ClaveForanea holds the product key and Folio holds the price-change folio.
			RegistroHistorial registro = new RegistroHistorial();
			registro.Usuario = usuario.Name;
			registro.ClaveForanea = cambioPrecio.Clave;
			registro.Folio = folio.Folio.ToString();
			registro.Tipo = RegistroHistorialTipo.CambioPrecio;
			return registro;
		}
	}
}
