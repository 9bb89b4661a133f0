namespace Model.Entities
{
    /// <summary>
    /// A product line of a purchase order, as read from the order (PAR_COMPO) or from an Excel
    /// sheet. The totals are recomputed on every read from quantity, unit cost, the four
    /// cascading discounts and the tax rates.
    /// </summary>
    public class ProductoOrdenCompra
    {
        public ProductoOrdenCompra()
        {
            Clave = "";
            Descripcion = "";
            Unidad = "";
            ClaveEsquema = "";
            TipoProducto = "";
            Linea = "";
            UnidadMedida = "";
            UnidadAlta = "";
            ClaveProveedor = "";
            ClaveCategoriaProveedor = "";
            CVE_PRODSERV = "";
            Comprador = "";
            JefeDepartamento = "";
            Observacion = new Observacion();
            Precios = new Precios();
        }

        public int Folio { get; set; }
        public int NumeroPartida { get; set; }
        public int NumeroAlmacen { get; set; }
        public string Clave { get; set; }
        public string Descripcion { get; set; }
        public float Cantidad { get; set; }
        /// <summary>
        /// Quantity still pending on the order line.
        /// </summary>
        public float PXR { get; set; }
        public string Unidad { get; set; }
        public float UnidadEmpaque { get; set; }
        public float CostoPorUnidad { get; set; }
        public float Precio { get; set; }
        public float COSTO_PROM { get; set; }
        public float EXIST { get; set; }
        /// <summary>
        /// Discounts in percent, applied one after another.
        /// </summary>
        public float Descuento1 { get; set; }
        public float Descuento2 { get; set; }
        public float Descuento3 { get; set; }
        public float Descuento4 { get; set; }
        /// <summary>
        /// Tax rates in percent.
        /// </summary>
        public float IEPS { get; set; }
        public float IVA { get; set; }
        public int EsquemaImpuesto { get; set; }
        public string ClaveEsquema { get; set; }
        public string TipoProducto { get; set; }
        public Observacion Observacion { get; set; }
        public Precios Precios { get; set; }
        public string Linea { get; set; }
        public string UnidadMedida { get; set; }
        public string UnidadAlta { get; set; }
        public string ClaveProveedor { get; set; }
        public string ClaveCategoriaProveedor { get; set; }
        public string CVE_PRODSERV { get; set; }
        public string Comprador { get; set; }
        public string JefeDepartamento { get; set; }

        /// <summary>
        /// Cantidad × CostoPorUnidad, before discount and taxes.
        /// </summary>
        public float Subtotal
        {
            get { return Cantidad * CostoPorUnidad; }
        }

        /// <summary>
        /// The four discounts cascade rather than add: 10 and 5 give 1 - 0.90 × 0.95 = 14.5%.
        /// </summary>
        public float TotalDescuentoPorcentaje
        {
            get
            {
                float restante = (1 - Descuento1 / 100) * (1 - Descuento2 / 100)
                    * (1 - Descuento3 / 100) * (1 - Descuento4 / 100);
                return (1 - restante) * 100;
            }
        }

        /// <summary>
        /// Discount amount of the line: Subtotal × TotalDescuentoPorcentaje / 100.
        /// </summary>
        public float TotalDescuento
        {
            get { return Subtotal * TotalDescuentoPorcentaje / 100; }
        }

        public float TIeps
        {
            get { return Impuesto.CalcularIeps(CostoPorUnidad, Cantidad, TotalDescuento, IEPS); }
        }

        public float TIva
        {
            get { return Impuesto.CalcularIva(CostoPorUnidad, Cantidad, TotalDescuento, IEPS, IVA); }
        }
    }
}
