namespace Model.Entities
{
    /// <summary>
    /// Supplier key of a product (SAE table PRVPROD: CVE_ART, CVE_PROV).
    /// </summary>
    public class ClaveProveedorProducto
    {
        public ClaveProveedorProducto()
        {
            ClaveArticulo = "";
            ClaveProveedor = "";
        }

        public string ClaveArticulo { get; set; }
        public string ClaveProveedor { get; set; }

        /// <summary>
        /// The product's key and its first supplier, as the product registration saves them.
        /// </summary>
        public static ClaveProveedorProducto From(Producto producto)
        {
            ClaveProveedorProducto clave = new ClaveProveedorProducto();
            clave.ClaveArticulo = producto.DatosGenerales.Clave;
            clave.ClaveProveedor = producto.PreciosYControl.Proveedor1;
            return clave;
        }
    }
}
