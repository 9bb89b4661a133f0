/*
 * Represents one line of a customer return. It tracks the returned Cantidad against
 * CantidadEsperada and carries both a sale price (PrecioUnitario) and a cost (Costo). Lines come
 * from an invoice line through FromPartidaFactura or from a stored PAR_FACTD row through
 * FromPartidaFactD. The header then sums TotalPartida, TotalPartidaCosto, TotalIeps, TotalIva,
 * TotalDescuento and Comision across them. Editable fields notify on change, while the amounts are
 * computed on each read.
 */
using System.ComponentModel;
using Model;

namespace Model.Entities
{
    public class AltaFacturaDevolucionSae_Partida: IDocumentoBaseFactura_Partida, INotifyPropertyChanged
    {
        #region struct
        private float cantidad;
        private string producto;
        private string descripcion;
        private string unidad;
        private float precioUnitario;
        private float ieps;
        private float iva;
        private float existencia;
        private float comision;
        private float descuento;
        private int numeroAlmacen;
        private bool isBindingToDocument;
        #endregion

        #region interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region constructor        
        public AltaFacturaDevolucionSae_Partida()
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
        #region methods
        /// <summary>
        /// Assigns the same value to both PrecioConMargen and PrecioUnitario. TotalPartida and both
        /// tax amounts therefore use the margin price from then on, and TotalPartida is notified
        /// through the PrecioUnitario setter.
        /// </summary>
        public void setPrecioConMargen(float precioConMargen)
        {
            this.PrecioConMargen = precioConMargen;
            this.PrecioUnitario = precioConMargen;
        }
        /// <summary>
        /// Builds a return line from an invoice line. Costo takes the source PrecioUnitario, so
        /// TotalPartidaCosto equals TotalPartida until Costo changes. TotalDescuento stays 0.
        /// partida.Observacion must be non-null.
        /// </summary>
        public static AltaFacturaDevolucionSae_Partida FromPartidaFactura(AltaFacturaSae_Partida partida, string folioCotizacion)
        {
            AltaFacturaDevolucionSae_Partida p = new AltaFacturaDevolucionSae_Partida();
            p.IsAssigned = true;
            p.IsBindingToDocument = true;
            p.Cantidad = partida.Cantidad;
            // CantidadEsperada keeps the invoiced quantity. SurtidaParcialmente and PXS compare
            // Cantidad against it.
            p.CantidadEsperada = partida.Cantidad;
            p.Producto = partida.Producto;
            p.Descripcion = partida.Descripcion;
            p.TipoProd = partida.TipoProd;
            p.Unidad = partida.Unidad;
            p.Existencia = partida.Existencia;
            p.Descuento = partida.Descuento;
            p.Ieps = partida.Ieps;
            p.Iva = partida.Iva;
            p.Comision = partida.Comision;
            p.PrecioUnitario = partida.PrecioUnitario;
            p.Costo = partida.PrecioUnitario;
            p.NumPartida = partida.NumPartida;
            p.NumeroAlmacen = partida.NumeroAlmacen;
            p.Esquema = partida.Esquema;
            p.FolioEnlazadoFactura = folioCotizacion;
            p.Observacion.Content = partida.Observacion.Content;
            return p;
        }
        /// <summary>
        /// Rebuilds a line from a stored PAR_FACTD row. Existencia is set to 0, and PREC and COST
        /// go to separate fields. CantidadEsperada is never assigned and stays 0, so PXS is 0 and
        /// SurtidaParcialmente is true for any positive Cantidad. Descripcion and
        /// FolioEnlazadoFactura stay null.
        /// </summary>
        public static AltaFacturaDevolucionSae_Partida FromPartidaFactD(PAR_FACTD partida)
        {
            AltaFacturaDevolucionSae_Partida p = new AltaFacturaDevolucionSae_Partida();
            p.IsAssigned = true;
            p.IsBindingToDocument = true;
            p.FolioDevolucion = partida.CVE_DOC;
            p.Cantidad = partida.CANT;
            p.Producto = partida.CVE_ART;
            p.TipoProd = partida.TIPO_PROD;
            p.Unidad = partida.UNI_VENTA;
            p.Existencia = 0;
            p.Descuento = partida.DESC1;
            p.Ieps = partida.IMPU1;
            p.Iva = partida.IMPU4;
            p.Comision = partida.COMI;
            p.PrecioUnitario = partida.PREC;
            p.Costo = partida.COST;
            p.NumPartida = partida.NUM_PAR;
            p.NumeroAlmacen = partida.NUM_ALM;
            p.Esquema = partida.CVE_ESQ;
            return p;
        }
        #endregion
        #region properties
        public float Cantidad
        {
            get
            {
                return cantidad;
            }
            set
            {
                // There is no clamping here, so zero or negative quantities are stored as given.
                if (value != cantidad)
                {
                    cantidad = value;
                    notify("Cantidad");
                    notify("TotalPartida");
                }
            }
        }
        public float CantidadEsperada { get; set; }
        public bool SurtidaParcialmente { get {
                // True only when more than expected was entered. For example, Cantidad 12 against
                // CantidadEsperada 10 gives true, while an equal or lower Cantidad gives false.
                bool a = this.Cantidad - this.CantidadEsperada > 0;
                return a;
            } }
        public string FolioDevolucion { get; set; }
        public string FolioEnlazadoFactura { get; set; }
        public string Producto
        {
            get
            {
                return producto;
            }
            set
            {
                if (value != producto)
                {
                    producto = value;
                    notify("Producto");
                }
            }
        }
        public string Descripcion
        {
            get
            {
                return this.descripcion;
            }
            set
            {
                if (value != this.descripcion)
                {
                    this.descripcion = value;
                    notify("Descripcion");
                }
            }
        }
        public int NumeroAlmacen
        {
            get
            {
                return numeroAlmacen;
            }
            set
            {
                if (value != this.numeroAlmacen)
                {
                    this.numeroAlmacen = value;
                    this.notify("NumeroAlmacen");
                }
            }
        }
        public string Unidad
        {
            get { return unidad; }
            set
            {
                if (value != unidad)
                {
                    unidad = value;
                    notify("Unidad");
                }
            }
        }
        public bool IsAssigned { get; set; }
        public int Esquema { get; set; }
        public float Existencia
        {
            get
            {
                return existencia;
            }
            set
            {
                if (value != existencia)
                {
                    existencia = value;
                    notify("Existencia");
                }
            }
        }
        public float Descuento
        {
            get
            {
                return descuento;
            }
            set
            {
                // The header's Descuento setter also writes here. A change does not alter
                // TotalDescuento, which is a separate stored amount.
                if (value != descuento)
                {
                    descuento = value;
                    notify("Descuento");
                }
            }
        }
        public float Ieps
        {
            get
            {
                return ieps;
            }
            set
            {
                if (value != ieps)
                {
                    ieps = value;
                    notify("Ieps");
                }
            }
        }
        public float Iva
        {
            get
            {
                return iva;
            }
            set
            {
                if (value != iva)
                {
                    iva = value;
                    notify("Iva");
                }
            }
        }
        public float Comision
        {
            get
            {
                return comision;
            }
            set
            {
                // The header's Comision setter overwrites this value on every line.
                if (value != comision)
                {
                    comision = value;
                    notify("Comision");
                }
            }
        }        
        /// <summary>
        /// Plain auto-property with no notification. TotalPartidaCosto reads it, and both factories
        /// fill it.
        /// </summary>
        public float Costo { get; set; }
        public float PrecioUnitario
        {
            get { return precioUnitario; }
            set
            {
                if (value != precioUnitario)
                {
                    precioUnitario = value;
                    notify("PrecioUnitario");
                    notify("TotalPartida");
                }
            }
        }
        public float PrecioConMargen { get; set; }
        public float TotalPartidaCosto { get {
            // Reads the field directly. For example, cantidad 3 × Costo 40 gives 120.
            float a = this.cantidad * this.Costo;
                return a;
            } }
        public float TotalPartida { get {
            // Based on the sale price. For example, cantidad 3 × precioUnitario 50 gives 150.
            float a = this.cantidad * this.precioUnitario;
                return a;
            } }
        public float TotalIeps { get{
                // The sale price, quantity, stored TotalDescuento and rates are passed to
                // Impuesto. TotalIva below receives the same inputs plus the IVA rate.
                float a = Impuesto.CalcularIeps(this.PrecioUnitario, this.Cantidad, this.TotalDescuento, this.Ieps);
                return a;
            } }
        public float TotalIva { get{
                float a = Impuesto.CalcularIva(this.PrecioUnitario, this.Cantidad, this.TotalDescuento, this.Ieps, this.Iva);
                return a;
            } }
        /// <summary>
        /// Nothing in this class derives this amount from Descuento, so it stays 0 unless assigned.
        /// </summary>
        public float TotalDescuento { get; set; }
        public string TipoProd { get; set; }
        public int NumPartida { get; set; }
        public int IndexPartida { get; set; }
        public float PXS {
            get {
                // Counts units still short of the expectation, never below zero. For example,
                // CantidadEsperada 10 with cantidad 7 gives 3, while cantidad 12 gives 0.
                float a = this.CantidadEsperada - this.cantidad;
                if (a < 0) a = 0;
                return a;
            }
        }
        public string Linea { get; set; }
        public bool IsBindingToDocument
        {
            get
            {
                return isBindingToDocument;
            }
            set {
                if (value != isBindingToDocument)
                {
                    isBindingToDocument = value;
                    notify("IsBindingToDocument");
                }
            }
        }
        public Observacion Observacion { get; set; }
        /// <summary>
        /// The header's TipoVenta setter assigns this. No notification is raised.
        /// </summary>
        public TipoVenta TipoVenta { get; set; }
        #endregion

    }
}
