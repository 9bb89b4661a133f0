/*
 * Represents one line of a document: product, quantity, unit price, tax rates, discount and
 * commission, plus derived totals that the header sums. Two factory methods build a line already
 * flagged as assigned and bound, one from a stored PAR_FACTR row and one from an
 * AltaFacturaSae_Partida together with a quotation folio. The header writes Descuento, Comision
 * and TipoVenta into its lines when its own values change. The notifying setters raise
 * PropertyChanged only on a real change, and Cantidad and PrecioUnitario also announce
 * TotalPartida so bound totals refresh.
 */
using System.ComponentModel;

namespace Model.Entities
{
    public class AltaFacturaRemisionSae_Partida : IDocumentoBaseFactura_Partida, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public AltaFacturaRemisionSae_Partida()
        {
            // Only Observacion is initialised; strings start null and numbers at zero.
            this.Observacion = new Observacion();
        }

        public void notify(string propName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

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
        /// <summary>
        /// Backing fields for the notifying properties; Costo, Esquema, TotalDescuento, IsAssigned
        /// and the other auto-properties raise no events.
        /// </summary>
        private bool isBindingToDocument;
        

        public float Cantidad
        {
            get { return cantidad; }
            set
            {
                if (value!= cantidad)
                {
                    // TotalPartida depends on quantity, so it is announced too; TotalIva,
                    // TotalIeps and TotalComision also depend on it but get no event.
                    cantidad = value;
                    notify("Cantidad");
                    notify("TotalPartida");
                }
            }
        }

        public string FolioFactura { get; set; }

        public string FolioEnlazadoCotizacion { get; set; }

        public static AltaFacturaRemisionSae_Partida FromPartidaFactR(PAR_FACTR partida)
        {
            // Field mapping from the stored row: IMPU1 becomes Ieps, IMPU4 becomes Iva, DESC1 the
            // discount and COMI the commission. Existencia is set to 0 rather than read from the
            // row. The setters run on a fresh object with no subscribers, so no events are raised.
            AltaFacturaRemisionSae_Partida altaFacturaRemisionSae_Partida = new AltaFacturaRemisionSae_Partida();
            altaFacturaRemisionSae_Partida.IsAssigned = true;
            altaFacturaRemisionSae_Partida.IsBindingToDocument = true;
            altaFacturaRemisionSae_Partida.Cantidad = partida.CANT;
            altaFacturaRemisionSae_Partida.Producto = partida.CVE_ART;
            altaFacturaRemisionSae_Partida.Descripcion = partida.DESCR_ART;
            altaFacturaRemisionSae_Partida.TipoProd = partida.TIPO_PROD;
            altaFacturaRemisionSae_Partida.Unidad = partida.UNI_VENTA;
            altaFacturaRemisionSae_Partida.Esquema = partida.CVE_ESQ;
            altaFacturaRemisionSae_Partida.Existencia = 0;
            altaFacturaRemisionSae_Partida.Descuento = partida.DESC1;
            altaFacturaRemisionSae_Partida.Ieps = partida.IMPU1;
            altaFacturaRemisionSae_Partida.Iva = partida.IMPU4;
            altaFacturaRemisionSae_Partida.Comision = partida.COMI;
            altaFacturaRemisionSae_Partida.PrecioUnitario = partida.PREC;
            altaFacturaRemisionSae_Partida.Costo = partida.COST;
            altaFacturaRemisionSae_Partida.NumPartida = partida.NUM_PAR;
            altaFacturaRemisionSae_Partida.NumeroAlmacen = partida.NUM_ALM;

            return altaFacturaRemisionSae_Partida;
        }

        public static AltaFacturaRemisionSae_Partida FromPartidaCotizacion(AltaFacturaSae_Partida partida,string folioCotizacion)
        {
            // Copies quantity, pricing, tax and commission fields from the source line and records
            // folioCotizacion in FolioEnlazadoCotizacion. Descripcion, Costo, Esquema and
            // NumeroAlmacen are not copied and keep their defaults of null or 0, so
            // TotalPartidaCosto is 0 for such a line until Costo is assigned.
            AltaFacturaRemisionSae_Partida altaFacturaRemisionSae_Partida = new AltaFacturaRemisionSae_Partida();
            altaFacturaRemisionSae_Partida.IsAssigned = true;
            altaFacturaRemisionSae_Partida.IsBindingToDocument = true;
            altaFacturaRemisionSae_Partida.Cantidad = partida.Cantidad;
            altaFacturaRemisionSae_Partida.Producto = partida.Producto;
            altaFacturaRemisionSae_Partida.TipoProd = partida.TipoProd;
            altaFacturaRemisionSae_Partida.Unidad = partida.Unidad;
            altaFacturaRemisionSae_Partida.Existencia = partida.Existencia;
            altaFacturaRemisionSae_Partida.Descuento = partida.Descuento;
            altaFacturaRemisionSae_Partida.Ieps = partida.Ieps;
            altaFacturaRemisionSae_Partida.Iva = partida.Iva;
            altaFacturaRemisionSae_Partida.Comision = partida.Comision;
            altaFacturaRemisionSae_Partida.PrecioUnitario = partida.PrecioUnitario;
            altaFacturaRemisionSae_Partida.NumPartida = partida.NumPartida;
            altaFacturaRemisionSae_Partida.FolioEnlazadoCotizacion = folioCotizacion;
            return altaFacturaRemisionSae_Partida;
        }

        public void setPrecioConMargen(float precioConMargen)
        {
            // Both prices get the same value; only the PrecioUnitario change raises events,
            // including TotalPartida.
            this.PrecioUnitario = precioConMargen;
            this.PrecioConMargen = precioConMargen;
        }

        public string Producto
        {
            get { return producto; }
            set
            {
                if(value!= producto)
                {
                    producto = value;
                    notify("Producto");
                }
            }
        }

        public string Descripcion
        {
            get { return descripcion; }
            set
            {
                if(value!= descripcion)
                {
                    descripcion = value;
                    notify("Descripcion");
                }
            }
        }

        public string Unidad
        {
            get { return unidad; }
            set
            {
                if(value!= unidad)
                {
                    unidad = value;
                    notify("Unidad");
                }
            }
        }
        /// <summary>
        /// A plain flag with no change event, unlike IsBindingToDocument.
        /// </summary>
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

        public float TotalComision { get
            {
                // Comision is a percentage of TotalPartida. Example: 3 units at 25.5 give
                // TotalPartida 76.5, and with Comision 2 this is 76.5 × 0.02 = 1.53. No event
                // announces this value when Comision changes.
                float comision = TotalPartida * (Comision / 100);
                return comision;
            }
        }

        public float Comision
        {
            get { return comision; }
            set
            {
                if(value!= comision)
                {
                    comision = value;
                    notify("Comision");
                }
            }
        }

        public float PrecioUnitario
        {
            get { return precioUnitario;}
            set
            {
                if (value!= precioUnitario)
                {
                    precioUnitario = value;
                    notify("PrecioUnitario");
                    notify("TotalPartida");
                }
            }
        }


        public float PrecioConMargen { get; set; }

        public float Costo { get; set; }

        public float TotalPartida { get {
                // Gross line amount, quantity times unit price, before discount and taxes; it
                // reads the backing fields directly.
                float total = cantidad * precioUnitario;
                return total;
            } }

        public float TotalPartidaCosto {
            get {
                // Among the two factories, only FromPartidaFactR fills Costo.
                float total = cantidad * Costo;
                return total;
            }
        }

        public float TotalIeps {
            get
            {
                // Delegates to Impuesto.CalcularIeps with price, quantity, the stored
                // TotalDescuento and the Ieps rate.
                float ieps = Impuesto.CalcularIeps(PrecioUnitario, Cantidad, TotalDescuento, Ieps);
                return ieps;
            }
        }

        public float TotalIva {
            get
            {
                // Impuesto.CalcularIva receives the Ieps rate as well as the Iva rate, besides
                // price, quantity and TotalDescuento.
                float iva = Impuesto.CalcularIva(PrecioUnitario,Cantidad,TotalDescuento,Ieps,Iva);
                return iva;
            }
        }

        /// <summary>
        /// Stored, not derived: changing Descuento leaves it untouched, so it holds whatever was
        /// last assigned, and TotalIeps, TotalIva and the header's TotalDescuento all read that
        /// value.
        /// </summary>
        public float TotalDescuento { get; set; }

        public string TipoProd { get; set; }

        public int NumPartida { get; set; }

        public int NumeroAlmacen { get; set; }

        public int IndexPartida { get; set; }

        public string Linea { get; set; }

        public bool IsBindingToDocument
        {
            get { return isBindingToDocument; }
            set
            {
                if(value!= isBindingToDocument)
                {
                    isBindingToDocument = value;
                    notify("IsBindingToDocument");
                }
            }
        }

        public Observacion Observacion { get; set; }

        /// <summary>
        /// Written by the header's TipoVenta setter for each line; raises no event.
        /// </summary>
        public TipoVenta TipoVenta { get; set; }
    }
}
