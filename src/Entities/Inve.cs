namespace Model.Entities
{
    /// <summary>
    /// A row of the SAE INVE table. The last purchase and sale dates travel as text.
    /// </summary>
    public class Inve
    {
        public string CVE_ART { get; set; }
        public string TIPO_ELE { get; set; }
        public string UNI_MED { get; set; }
        public float EXIST { get; set; }
        public float COSTO_PROM { get; set; }
        public float ULT_COSTO { get; set; }
        public float COMP_X_REC { get; set; }
        public float VTAS_ANL_C { get; set; }
        public float VTAS_ANL_M { get; set; }
        public string FCH_ULTCOM { get; set; }
        public string FCH_ULTVTA { get; set; }
        public string MAN_IEPS { get; set; }
        public string APL_MAN_IMP { get; set; }
        public string CUOTA_IEPS { get; set; }
        public string APL_MAN_IEPS { get; set; }
    }
}
