/*
 * Holds one article's six price levels, all defaulting to zero; From maps a Producto's
 * DatosGenerales.Clave and PreciosYControl values into them.
 */
namespace Model.Entities
{
	public class Precios
	{
		public Precios()
		{
			PrecioPublico = 0f;
			PrecioMinimo = 0f;
			PrecioLiquidacion = 0f;
			PrecioLista2 = 0f;
			PrecioLista3 = 0f;
			PrecioLista4 = 0f;
		}
		public string ClaveArticulo
		{
			get;
			set;
		}
		public float PrecioPublico
		{
			get;
			set;
		}
		public float PrecioMinimo
		{
			get;
			set;
		}
		public float PrecioLiquidacion
		{
			get;
			set;
		}
		public float PrecioLista2
		{
			get;
			set;
		}
		public float PrecioLista3
		{
			get;
			set;
		}
		public float PrecioLista4
		{
			get;
			set;
		}

		/// <summary>
		/// PreciosYControl supplies Publico, Minimo and Precio2 to Precio4; PrecioLiquidacion is
		/// always set to 0 here, whatever the product holds.
		/// </summary>
		public static Precios From(Producto producto)
		{
		    Precios precios = new Precios();
		    precios.ClaveArticulo = producto.DatosGenerales.Clave;
		    precios.PrecioPublico = producto.PreciosYControl.Publico;
		    precios.PrecioMinimo = producto.PreciosYControl.Minimo;
		    precios.PrecioLiquidacion = 0;
		    precios.PrecioLista2 = producto.PreciosYControl.Precio2;
			precios.PrecioLista3 = producto.PreciosYControl.Precio3;
			precios.PrecioLista4 = producto.PreciosYControl.Precio4;
		    return precios;
		}
	}
}
