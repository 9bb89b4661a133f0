/*
 * Holds one sold product line: branch, warehouse number, article key, description, unit, tax
 * scheme, quantity sold and existing stock. The constructor sets every field to zero or empty so
 * that none starts null.
 */
namespace Model.Entities
{
	public class VentaBriletec_Producto
	{
		public VentaBriletec_Producto ()
		{
			Id = 0;
			NumeroSucursal = "";
			NumeroAlmacen = 0;
			CVE_ART = "";
			DESCR = "";
			UNI_MED = "";
			CVE_ESQIMPU = 0;
			CANT = 0;
			EXIST = 0;
		}
		public int Id { get; set; }
		public string NumeroSucursal { get;set;}
		public int NumeroAlmacen { get; set;}
		public string CVE_ART { get;set;}
		public string DESCR { get;set;}
		public string UNI_MED { get; set;}
		public int CVE_ESQIMPU { get;set;}
		public float CANT { get;set;}
		public float EXIST { get; set;}
	}
}
