/*
 * Plain data holder for a key, a description and a selection flag.
 */
namespace Model.Entities{
	public class CategoriaProveedor{
		public string Clave { get; set; }
		public string Descripcion { get; set; }
		public bool IsSelected { get; set; }
	}
}
