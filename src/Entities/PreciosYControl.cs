namespace Model.Entities
{
    /// <summary>
    /// Prices and stock control of a new product. Strings start empty and numbers at 0, so
    /// every value can go into a SqlParameter as it is.
    /// </summary>
    public class PreciosYControl
    {
        public PreciosYControl()
        {
            Costeo = "";
            Proveedor1 = "";
            Categoria = "";
        }

        /// <summary>
        /// Costing method code (TIP_COSTEO), e.g. "P" for average cost.
        /// </summary>
        public string Costeo { get; set; }
        public float Publico { get; set; }
        public float Minimo { get; set; }
        public float Precio2 { get; set; }
        public float Precio3 { get; set; }
        public float Precio4 { get; set; }
        public float Existencia { get; set; }
        public float StockMinimo { get; set; }
        public float StockMaximo { get; set; }
        public float Apartado { get; set; }
        /// <summary>
        /// Tax scheme number (CVE_ESQIMPU).
        /// </summary>
        public float Esquema { get; set; }
        public string Proveedor1 { get; set; }
        /// <summary>
        /// Supplier category key (CVE_PROVCAT), stored as PROVEEDOR2 in the registration record.
        /// </summary>
        public string Categoria { get; set; }
    }
}
