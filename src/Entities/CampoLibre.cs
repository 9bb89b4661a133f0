/*
 * Holds a single string Clave; CreateFrom fills it with an OrdenCompra's integer Folio converted
 * to text.
 */
namespace Model.Entities
{
	public class CampoLibre
	{
		public string Clave
		{
			get;
			set;
		}

		public static CampoLibre CreateFrom(OrdenCompra orden)
		{
			CampoLibre campoLibre = new CampoLibre();
			campoLibre.Clave = orden.Folio.ToString();
			return campoLibre;
		}
	}
}
