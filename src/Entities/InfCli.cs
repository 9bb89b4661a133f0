namespace Model.Entities
{
    /// <summary>
    /// A row of the SAE customer address table (INFCLI), a copy of the customer's address kept per document.
    /// </summary>
    public class InfCli
    {
        public string CVE_INFO { get; set; }
        public string Nombre { get; set; }
        public string Calle { get; set; }
        public string NumInt { get; set; }
        public string NumExt { get; set; }
        public string Cruzamientos { get; set; }
        public string Cruzamientos2 { get; set; }
        public string Colonia { get; set; }
        public string Pob { get; set; }
        public string Curp { get; set; }
        public string CveZona { get; set; }
        public string Referdir { get; set; }
        public string Codigo { get; set; }
        public string Estado { get; set; }
        public string Pais { get; set; }
        public string Municipio { get; set; }
        public string Rfc { get; set; }
    }
}
