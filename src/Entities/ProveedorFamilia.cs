namespace Model.Entities
{
    /// <summary>
    /// A product's supplier key and supplier category (family).
    /// </summary>
    public class ProveedorFamilia
    {
        public ProveedorFamilia()
        {
            ClaveProv = "";
            CatProv = "";
        }
        public string ClaveProv { get; set; }
        public string CatProv { get; set; }
    }
}
