/*
 * Represents one line of a purchase document, holding quantity, unit cost, discount percentage,
 * tax rates and stock data, with most editable fields raising PropertyChanged. Money figures
 * derive from Cantidad and CostoPorUnidad: TotalPartida is their product, TotalDescuento applies
 * the Descuento percentage to it, and TotalIeps and TotalIva hand those values to Impuesto. Two
 * factories build lines: FromPartidaCOMPC from a stored PAR_COMPC row, and from out of a
 * ProductoOrdenCompra for a given purchase folio.
 */
using System;
using System.Linq;
using System.ComponentModel;


namespace Model.Entities
{
    public class AltaCompraSae_Partida : IDocumentoBaseCompra_Partida, INotifyPropertyChanged
    {
        private float cantidad;
        private string producto;
        private string descripcion;
        private float precio;
        private bool isBindingToDocument;
        private int numeroAlmacen;
        private string unidadMedida;
        private float unidadEmpaque;
        private float ieps;
        private float iva;
        private float costoPorUnidad;
        /// <summary>
        /// Holds a percentage, not an amount; see TotalDescuento and CostoDevolucion.
        /// </summary>
        private float descuento;

        public event PropertyChangedEventHandler PropertyChanged;

        public AltaCompraSae_Partida()
        {
            this.Observacion = new Observacion();
        }

        #region NotifyPropChanged
        public void notify(String propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        #region Propiedades
        public String FolioCompra
        { get; set; }
        public String FolioOrden
        { get; set; }
        public int IndexPartida
        { get; set; }
        public int NumPartida
        { get; set; }

        #region INotifyProperty_Changed
        public string Producto 
        { 
            get { return producto; } 
            set { if (value != producto) { producto = value; notify("Producto"); } } 
        }

        public string Descripcion 
        { get { return descripcion; } 
            set { if (value != descripcion) { descripcion = value; notify("Descripcion"); } } 
        }

        public int NumeroAlmacen 
        { get { return numeroAlmacen; } 
            set { if (value != numeroAlmacen) { numeroAlmacen = value; notify("NumeroAlmacen"); } } 
        }

        /// <summary>
        /// Whole boxes needed, rounded up: 25 units with UnidadEmpaque 12 gives 25 / 12 ≈ 2.08, so
        /// 3. The division is done in float, so a zero UnidadEmpaque yields infinity or NaN instead
        /// of throwing.
        /// </summary>
        public float Cajas
        { get 
            {
                float cajas = (float)(Math.Ceiling(this.Cantidad / this.UnidadEmpaque));
                return cajas;
            }
        }

        /// <summary>
        /// A quantity of zero or less is stored as 1, so this setter never stores zero or a
        /// negative amount. TotalPartida is also announced because it depends on this value.
        /// </summary>
        public float Cantidad { 
            get { return cantidad; } 
            set { if (value != cantidad) { 
                if(value <= 0)
                    value = 1;
                cantidad = value; notify("Cantidad"); notify("TotalPartida"); 
            } } 
        }

        public float CantidadEsperada
        { get; set; }

        public Boolean SurtidaParcialmente
        { get { 
            // True only when less arrived than expected: 8 against 10 gives true, and 12 against
            // 10 gives false.
            Boolean isParcial = this.CantidadEsperada - this.Cantidad > 0;
            return isParcial;
            } 
        }

        public float PrecioUnitario { 
            get { return precio; } 
            set { if (value != precio) { precio = value; notify("Precio"); notify("TotalPartida"); } } 
        }
        /// <summary>
        /// Both factors are rounded to two decimals before multiplying: UnidadEmpaque 12 and
        /// CostoPorUnidad 10.456 give 12 × 10.46 = 125.52.
        /// </summary>
        public float CostoPorCaja
        { 
            get {
                float cost = (float)(Math.Round(this.UnidadEmpaque, 2) * Math.Round(this.CostoPorUnidad, 2));
                return cost;
            }
        }

        public float CostoPorUnidad
        { get { return costoPorUnidad; } 
            set { if (value != costoPorUnidad) { costoPorUnidad = value; notify("CostoPorUnidad");  notify("TotalPartida");}} 
        }

        public float Ieps
        { get { return ieps; } 
            set { if (value != ieps) { ieps = value; notify("Ieps"); } } 
        }
        /// <summary>
        /// Unlike the other setters, this one raises Iva even when the value is unchanged.
        /// </summary>
        public float Iva
        { get { return iva; }
            set { iva = value; notify("Iva"); } 
        }

        /// <summary>
        /// Based on CostoPorUnidad, not PrecioUnitario: 10 units at 15.5 give 155.
        /// </summary>
        public float TotalPartida
        { 
            get {
                float subtotal = this.Cantidad * this.CostoPorUnidad;
                return subtotal;
            } 
        }

        /// <summary>
        /// Passes the unit cost, quantity, discount amount and IEPS rate to Impuesto. The document
        /// sums this result over all lines.
        /// </summary>
        public float TotalIeps
        { 
            get {
                float impIeps = Impuesto.CalcularIeps(this.CostoPorUnidad, this.Cantidad, this.TotalDescuento, this.Ieps);
                return impIeps;
            }
        }

        /// <summary>
        /// Impuesto receives the IEPS rate as well as the IVA rate, plus the discount amount from
        /// TotalDescuento.
        /// </summary>
        public float TotalIva 
        { 
            get {
                float iva = Impuesto.CalcularIva(this.CostoPorUnidad, this.Cantidad, this.TotalDescuento, this.Ieps, this.Iva);
                return iva;
            } 
        }

        public float Descuento 
        {  get { return descuento; } 
            set { if (value != descuento) { descuento = value; notify("Descuento"); } } 
        }

        public String UnidadMedida
        {
            get { return unidadMedida; }
            set { if (value != unidadMedida) { unidadMedida = value; notify("UnidadMedida"); } }
        }

        public float UnidadEmpaque
        { get { return unidadEmpaque; }
            set { if (value != unidadEmpaque) { unidadEmpaque = value; notify("UnidadEmpaque"); } } 
        }

        #endregion

        public String TipoProducto
        { get; set; }
        public int ClaveObservacionKardex
        { get; set; }
        public int ClaveFolioKardex
        { get; set; }
        /// <summary>
        /// Unit cost after the line's percentage discount: 15.5 with Descuento 10 gives 15.5 - 1.55
        /// = 13.95.
        /// </summary>
        public float CostoDevolucion
        { 
            get 
            {
                float costo = this.CostoPorUnidad - (this.CostoPorUnidad * this.Descuento/ 100);
                return costo;
            }
        }
        /// <summary>
        /// Descuento is a percentage: TotalPartida 155 with Descuento 10 gives 15.5. This amount
        /// feeds both tax calculations above.
        /// </summary>
        public float TotalDescuento
        {
            get
            {
                float descuento = this.TotalPartida * (this.descuento / 100);
                return descuento;
            }
        }
        public int NumeroMovimientoKardex
        { get; set; }
        public int Esquema
        { get; set; }
        public float Existencia
        { get; set; }
        public float CostoPromedio
        { get; set; }
        /// <summary>
        /// Stock after this line is received: Existencia 40 plus Cantidad 10 gives 50.
        /// </summary>
        public float NuevaExistencia 
        { 
            get 
            { 
                return this.Existencia + this.Cantidad; 
            } 
        }
        public bool IsAssigned
        { get; set; }
        public bool IsBindingToDocument
        { 
            get { return isBindingToDocument; } 
            set {
                if(value != isBindingToDocument) {
                    isBindingToDocument = value; notify("IsBindingToDocument");
                } } 
        }
        public Observacion Observacion
        { get; set; }
    #endregion


        /// <summary>
        /// Rebuilds a line from a stored PAR_COMPC row. COST fills both PrecioUnitario and
        /// CostoPorUnidad, Existencia starts at 0 and Descripcion is left unset. A CANT of zero or
        /// less becomes 1 through the Cantidad setter. The Observacion made by the constructor only
        /// receives its Clave.
        /// </summary>
        public static AltaCompraSae_Partida FromPartidaCOMPC(PAR_COMPC partida)
        {
            AltaCompraSae_Partida par = new AltaCompraSae_Partida();
            par.IsAssigned = true;
            par.IsBindingToDocument = true;
            par.FolioCompra = partida.CVE_DOC;
            par.Cantidad = partida.CANT;
            par.Producto = partida.CVE_ART;
            par.TipoProducto = partida.TIPO_PROD;
            par.UnidadMedida = partida.UNI_VENTA;
            par.Esquema = partida.CVE_ESQ;
            par.Existencia = 0;
            par.Descuento = partida.DESCU;
            par.Ieps = partida.IMPU1;
            par.Iva = partida.IMPU4;
            par.PrecioUnitario = partida.COST;
            par.CostoPorUnidad = partida.COST;
            par.NumPartida = partida.NUM_PAR;
            par.NumeroAlmacen = partida.NUM_ALM;
            par.Observacion.Clave = partida.CVE_OBS;

            return par;
        }

        /// <summary>
        /// Builds a new line from a purchase-order product under the given folioCompra, which
        /// addPartida takes from the document's Folio. FolioOrden keeps the product's order folio
        /// as text, which the document's NumeroOrden reads later. Observacion is replaced by the
        /// product's own value instead of the one the constructor made, and a PXR of zero or less
        /// becomes 1.
        /// </summary>
        public static AltaCompraSae_Partida from(ProductoOrdenCompra producto, String folioCompra)
        {
            AltaCompraSae_Partida p = new AltaCompraSae_Partida();
            p.IsAssigned = true;
            p.Cantidad = producto.PXR;
            p.Producto = producto.Clave;
            p.Descripcion = producto.Descripcion;
            p.CostoPorUnidad = producto.CostoPorUnidad;
            p.CostoPromedio = producto.COSTO_PROM;
            p.Descuento = producto.TotalDescuentoPorcentaje;
            p.Esquema = producto.EsquemaImpuesto;
            p.Existencia = producto.EXIST;
            p.FolioCompra = folioCompra;
            p.FolioOrden = producto.Folio.ToString();
            p.Ieps = producto.IEPS;
            p.Iva = producto.IVA;
            p.NumPartida = producto.NumeroPartida;
            p.NumeroAlmacen = producto.NumeroAlmacen;
            p.Observacion = producto.Observacion;
            p.PrecioUnitario = producto.Precio;
            p.TipoProducto = producto.TipoProducto;
            p.UnidadMedida = producto.Unidad;
            p.IsBindingToDocument = true;

            return p;
        }
    }
}
