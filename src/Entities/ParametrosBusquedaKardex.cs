namespace Model.Entities
{
    /// <summary>
    /// Search keys for one SAE kardex (MINVE) movement, with its column names.
    /// </summary>
    public class ParametrosBusquedaKardex
    {
        public string REFER { get; set; }
        public string CVE_ART { get; set; }
        public string TIPO_DOC { get; set; }
        public int CVE_CPTO { get; set; }
        public float CANT { get; set; }
        public float PRECIO { get; set; }
    }
}
