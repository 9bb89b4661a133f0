namespace Model.Entities
{
    /// <summary>
    /// Optional filters of the RVU report; each value applies only when its Usa flag is on.
    /// </summary>
    public class FiltroRvu
    {
        public bool UsaProveedor { get; set; }
        public string Proveedor { get; set; }
        public bool UsaCategoriaProveedor { get; set; }
        public string CategoriaProveedor { get; set; }
        public bool UsaLineaProducto { get; set; }
        public string LineaProducto { get; set; }
        public bool UsaAlmacen { get; set; }
        public int NumeroAlmacen { get; set; }
    }
}
