namespace Model.Entities
{
    /// <summary>
    /// A postal-code catalogue entry; each lookup fills only the field it lists.
    /// </summary>
    public class Sepomex
    {
        public string Estado { get; set; }
        public string Municipio { get; set; }
        public string Ciudad { get; set; }
        public string Colonia { get; set; }
        public string CodigoPostal { get; set; }
    }
}
