/*
 * Holds a set of branch identifiers and a charge number. Three branch slots start empty, the
 * current branch starts as "16", and Matriz stays null until it is assigned.
 */
namespace Model.Entities{
	public class Sucursales
	{
		public Sucursales () {
			Sucursal1 = "";
			Sucursal2 = "";
			Sucursal3 = "";
			SucursalActual = "16";
		}
		public string Sucursal1 { get;set;}
		public string Sucursal2 { get;set;}
		public string Sucursal3 { get;set;}
		public string Matriz { get;set;}
		public string SucursalActual { get; set;}
		public int    NumeroCargo { get;set;}
	}

}
