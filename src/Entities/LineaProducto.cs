/*
 * Data holder whose constructor sets empty strings, EsunGpo to "N" and Estatus to "A"; IsSelected
 * starts false.
 */
namespace Model.Entities{
	public class LineaProducto{
		public LineaProducto () {
			Linea = "";
			Descripcion = "";
			CuentaContable = "";
			EsunGpo = "N";
			Estatus = "A";
		}
		public string Linea { get; set; }
		public string Descripcion { get; set; }
		public string CuentaContable { get; set; }
		public string EsunGpo { get; set; }
		public string Estatus { get; set; }
		public bool IsSelected { get; set; }
	}
}
