namespace Model.Entities
{
    /// <summary>
    /// Row of the multi-warehouse stock report, with the INVE column names.
    /// </summary>
    public class RegistroReporteMultialmacen
    {
        public string CVE_ART { get; set; }
        public string DESCR { get; set; }
        public string LIN_PROD { get; set; }
        public float UNI_EMP { get; set; }
        public string CVE_PROV { get; set; }
        public string CVE_PROVCAT { get; set; }
        public string TIPO_ELE { get; set; }
        public float EXIST { get; set; }
        public float Precio { get; set; }
    }
}
