/*
 * Represents one line of a supplier return. Editable fields notify on change, and the line amounts
 * are derived from Cantidad, CostoPorUnidad and Descuento. Lines are built either from a purchase
 * line through FromPartidaCompra or from a stored PAR_COMPD row through FromPartidaCOMPD. The
 * header then sums their TotalPartida, TotalDescuento, TotalIeps and TotalIva. Cantidad is kept at
 * 1 or more. TotalDescuento is filled in from the percentage the first time it is read and then
 * kept until it is assigned again.
 */
using System;
using System.ComponentModel;
using Model;

namespace Model.Entities
{
    public class AltaCompraDevolucionSae_Partida: IDocumentoBaseCompra_Partida, INotifyPropertyChanged
    {
        #region struct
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
        private float descuento;
        private float totalDescuento;
        #endregion

        #region interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region constructor        
        public AltaCompraDevolucionSae_Partida()
        {
            this.Observacion = new Observacion();
        }
        #endregion

        #region event methods
        public void notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        #region properties
        public string FolioDevolucion { get; set; }
        public string FolioCompra { get; set; }
        public int IndexPartida { get; set; }
        public int NumPartida { get; set; }
        public string Producto { get {
            return producto;
        } set {
            if (value != producto)
            {
                producto = value;
                notify("Producto");
            }
        } }
        public string Descripcion {
            get { 
                return this.descripcion; 
            }
            set { 
                if (value != this.descripcion) {
                    this.descripcion = value;
                    notify("Descripcion");
                }
            }
        }
        public int NumeroAlmacen { get {
            return numeroAlmacen;
        } set {
            if(value != this.numeroAlmacen)
            {
                this.numeroAlmacen = value;
                this.notify("NumeroAlmacen");
            }
        } }
        public float Cajas {
            get {
                // Partial boxes are rounded up: Cantidad 25 with UnidadEmpaque 12 gives 2.083, so
                // 3 boxes. With UnidadEmpaque 0, the float division yields infinity, or NaN when
                // Cantidad is also 0, and Math.Ceiling returns that value unchanged.
                float a = (float) Math.Ceiling(Cantidad / UnidadEmpaque);
                return a;
            } 
        }
        public float Cantidad {
            get { 
                return cantidad; 
            }
            set { 
                // The change check runs against the raw value before clamping. Any value at or
                // below zero is stored as 1. For example, setting -3 when the quantity is already
                // 1 still passes the check, stores 1 and raises both notifications.
                if (value != cantidad) {
                    if(value <= 0f)
                    {
                        value = 1f;
                    }
                    cantidad = value;
                    notify("Cantidad");
                    // TotalPartida is computed from Cantidad, so bindings to it are told to
                    // refresh as well.
                    notify("TotalPartida");
                }
            }
        }
        public float CantidadEsperada { get; set; }
        /// <summary>
        /// TotalPartida, the taxes and CostoDevolucion are all computed from CostoPorUnidad rather
        /// than from this price. This value is only carried along with the line.
        /// </summary>
        public float PrecioUnitario {
            get {
                return precio;
            }
            set {
                if (value != this.precio)
                {
                    precio = value;
                    notify("PrecioUnitario");
                    notify("TotalPartida");
                }
            }
        }
        public float CostoPorUnidad {
            get {
                return this.costoPorUnidad;
            }
            set {
                if(value != this.costoPorUnidad)
                {
                    this.costoPorUnidad = value;
                    this.notify("CostoPorUnidad");
                    this.notify("TotalPartida");
                }
            }
        }
        public float CostoPorCaja {
            get {
                // Each factor is rounded to two decimals before multiplying. For example,
                // UnidadEmpaque 12 and CostoPorUnidad 3.456 give 12 × 3.46 = 41.52.
                float a = (float)(Math.Round(UnidadEmpaque,2) * Math.Round(CostoPorUnidad,2));
                return a;
            }
        }
        public float Ieps {
            get {
                return ieps;
            }
            set {
                if (value != ieps)
                {
                    ieps = value;
                    notify("Ieps");
                }
            }
        }
        public float Iva {
            get { return iva;  }
            // This setter has no change check, so it notifies on every assignment, even when the
            // value is unchanged.
            set
            {
                iva = value;
                notify("Iva");
            }
        }
        public float TotalIeps {
            get
            {
                // The unit cost, quantity, stored discount amount and IEPS rate are passed to
                // Impuesto. TotalIva below receives the same inputs plus the IVA rate. Neither
                // amount is stored or notified.
                float a = Impuesto.CalcularIeps(this.CostoPorUnidad, this.Cantidad,this.TotalDescuento, this.Ieps);
                return a;
            }
        }
        public float TotalIva {
            get{
                float a = Impuesto.CalcularIva(this.CostoPorUnidad,this.Cantidad, this.TotalDescuento,this.Ieps, this.Iva);
                return a;
            }
        }
        public float Descuento {
            get { 
                return descuento;
            }
            set {
                if (value != descuento) {
                    descuento = value;
                    notify("Descuento");
                }
            }
        }
        public string UnidadMedida {
            get { return unidadMedida;  }
            set{
                if (value != unidadMedida)
                {
                    unidadMedida = value;
                    notify("UnidadMedida");
                }
            }
        }
        public float UnidadEmpaque {
            get {
                return unidadEmpaque;
            }
            set {
                if (value != unidadEmpaque)
                {
                    unidadEmpaque = value;
                    notify("UnidadEmpaque");
                }
            }
        }
        public string TipoProducto { get; set; }
        public int ClaveObservacionKardex { get; set; }
        public int ClaveFolioKardex { get; set; }
        public float CostoDevolucion { get {
            // This is the unit cost net of the percentage discount. For example, CostoPorUnidad 10
            // and Descuento 15 give 10 − 1.5 = 8.5.
            float a = CostoPorUnidad - (CostoPorUnidad * Descuento/100);
            return a;
        } }
        public int NumeroMovimientoKardex { get; set; }
        public float TotalPartida { get {
            // This line amount is cost-based. For example, Cantidad 4 and CostoPorUnidad 25 give
            // 100.
            float a = this.Cantidad * this.CostoPorUnidad;
            return a;
        } }
        public int Esquema { get; set; }
        public float Existencia { get; set; }
        public Observacion Observacion { get; set; }
        public float CostoPromedio { get; set; }
        public float TotalDescuento {
            get
            {
                // A stored amount of 0 with a positive percentage is filled in on read. For
                // example, TotalPartida 100 and descuento 10 store 10, without raising a
                // notification. Once the amount is non-zero, later changes to Cantidad,
                // CostoPorUnidad or Descuento do not recompute it, unless it is assigned 0 again.
                if(totalDescuento == 0f && this.descuento > 0f)
                {
                    totalDescuento = this.TotalPartida * (this.descuento/100);
                }
                return this.totalDescuento;
            }
            set {
                if(value != this.totalDescuento)
                {
                    this.totalDescuento = value;
                    this.notify("TotalDescuento");
                }
            }
        }
        public bool IsAssigned { get; set; }
        public bool IsBindingToDocument
        {
            get { 
                return isBindingToDocument; 
            }
            set {
                if (value != isBindingToDocument) { 
                    isBindingToDocument = value; 
                    notify("IsBindingToDocument");
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Copies a purchase line into a return line marked as assigned and bound to the document.
        /// CantidadEsperada records the source quantity. folioCotizacion becomes FolioCompra, which
        /// the header's NumeroCompra orders by. Cantidad goes through the clamping setter, so a
        /// source quantity of 0 arrives as 1 while CantidadEsperada keeps 0. Both partida and
        /// partida.Observacion must be non-null.
        /// </summary>
        public static AltaCompraDevolucionSae_Partida FromPartidaCompra(AltaCompraSae_Partida partida, string folioCotizacion)
        {
            AltaCompraDevolucionSae_Partida p = new AltaCompraDevolucionSae_Partida();
            p.IsAssigned = true;
            p.IsBindingToDocument = true;
            p.Cantidad = partida.Cantidad;
            p.CantidadEsperada = partida.Cantidad;
            p.Producto = partida.Producto;
            p.TipoProducto = partida.TipoProducto;
            p.UnidadMedida = partida.UnidadMedida;
            p.Existencia = partida.Existencia;
            p.Descuento = partida.Descuento;
            p.Ieps = partida.Ieps;
            p.Iva = partida.Iva;
            p.PrecioUnitario = partida.PrecioUnitario;
            p.CostoPorUnidad = partida.CostoPorUnidad;
            p.NumPartida = partida.NumPartida;
            p.NumeroAlmacen = partida.NumeroAlmacen;
            p.Observacion.Content = partida.Observacion.Content;
            p.FolioCompra = folioCotizacion;
            p.Esquema = partida.Esquema;
            return p;
        }
        /// <summary>
        /// Rebuilds a line from a stored PAR_COMPD row. CVE_DOC fills both FolioDevolucion and
        /// FolioCompra, COST fills both CostoPorUnidad and PrecioUnitario, and CostoPromedio starts
        /// at 0. CantidadEsperada, Descripcion and Existencia are not assigned here and keep their
        /// defaults.
        /// </summary>
        public static AltaCompraDevolucionSae_Partida FromPartidaCOMPD(PAR_COMPD producto)
        {
            AltaCompraDevolucionSae_Partida p = new AltaCompraDevolucionSae_Partida();
            p.IsAssigned = true;
            p.IsBindingToDocument = true;
            p.Cantidad = producto.CANT;
            p.Producto = producto.CVE_ART;            
            p.CostoPorUnidad = producto.COST;
            p.CostoPromedio = 0f;
            p.Descuento = producto.DESCU;
            p.Esquema = producto.CVE_ESQ;
            p.FolioDevolucion = producto.CVE_DOC;
            p.FolioCompra = producto.CVE_DOC;
            p.Ieps = producto.IMPU1;
            p.Iva = producto.IMPU4;
            p.NumPartida = producto.NUM_PAR;
            p.Observacion = new Observacion();
            p.PrecioUnitario = producto.COST;
            p.TipoProducto = producto.TIPO_PROD;
            p.UnidadMedida = producto.UNI_VENTA;
            p.NumeroAlmacen = producto.NUM_ALM;
            return p;
        }
        #endregion

    }
}
