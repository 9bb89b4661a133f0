/*
 * Same members as DiaEntrada_Producto but a distinct type, so neither list accepts the other's
 * items.
 */
namespace Model.Entities
{
    public class DiaSalida_Producto
    {
        public int Id { get; set; }
        public string NumeroSucursal { get; set; }
        public int NumeroAlmacen { get; set; }
        public string CVE_ART { get; set; }
        public string DESCR { get; set; }
        public string UNI_MED { get; set; }
        public int CVE_ESQIMPU { get; set; }
        public float CANT { get; set; }
        public float EXIST { get; set; }
    }
}
