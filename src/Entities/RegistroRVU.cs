/*
 * Plain row with six text fields, four float quantities and amounts, and an int CVE_CPTO.
 */
namespace Model.Entities
{
    /// <summary>
    /// One stock movement read for the RVU report.
    /// </summary>
    public class RegistroRVU
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string Linea { get; set; }
        public string Proveedor { get; set; }
        public string Familia { get; set; }
        public float Cant { get; set; }
        public float Costo { get; set; }
        public float CostoUltimo { get; set; }
        public float Precio { get; set; }
        /// <summary>
        /// CVE_CPTO uses the same int column name as ParametrosBusquedaKardex uses for MINVE
        /// movements.
        /// </summary>
        public int CVE_CPTO { get; set; }
        public string CLAVE_CLPV { get; set; }
    }
}
