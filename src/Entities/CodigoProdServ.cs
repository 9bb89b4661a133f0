/*
 * Plain data holder for a code, its description and a type string.
 */
namespace Model.Entities{
	public class CodigoProdServ{
		public string Codigo { get; set; }
		public string Descripcion { get; set; }
		public string Tipo { get; set; }
	}
}
