namespace Model.Entities
{
    /// <summary>
    /// Supplier as the purchase documents use it: key, RFC, name and credit days.
    /// </summary>
    public class Proveedor
    {
        public Proveedor()
        {
            Clave = "";
            Rfc = "";
            Nombre = "";
        }
        public string Clave { get; set; }
        public string Rfc { get; set; }
        public string Nombre { get; set; }
        public int DiasCred { get; set; }
    }
}
