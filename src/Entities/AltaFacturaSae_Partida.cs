/*
 * Models one invoice line that tells bound views when its editable fields change and derives the
 * line total, commission and pending quantity from them. Each setter stores a value only when it
 * differs from the current one and then raises PropertyChanged through notify. Cantidad and
 * PrecioUnitario also announce TotalPartida, because it is computed from them. The tax totals are
 * handed to Impuesto together with the separately stored TotalDescuento. Three static factories
 * build a line already marked assigned and bound to a document, starting from a stored invoice
 * row, a quotation line or a remission line.
 */
using System.ComponentModel;

namespace Model.Entities
{
    public class AltaFacturaSae_Partida : IDocumentoBaseFactura_Partida,
        INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public AltaFacturaSae_Partida()
        {
            // Created up front so the remission factory can write Observacion.Content on a new
            // line without checking for null.
            Observacion = new Observacion();
        }
        #region <Functions>
        /// <summary>
        /// Raises PropertyChanged for the given name only when at least one handler is attached;
        /// with no handler the call does nothing.
        /// </summary>
        public void notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        /// <summary>
        /// Writes the same value to both prices. Only the PrecioUnitario assignment raises
        /// notifications, and it also announces TotalPartida; PrecioConMargen is a plain property.
        /// </summary>
        public void setPrecioConMargen(float precioConMargen)
        {
            PrecioUnitario = precioConMargen;
            PrecioConMargen = precioConMargen;
        }
        #endregion
        #region <Atributes>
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
        private bool isBindingToDocument;
        private int numeroAlmacen;
        #endregion
        #region <Properties>
        public float Cantidad
        {
            set
            {
                if (value != cantidad)
                {
                    // The equality check runs before this clamp. On a fresh line, where the field
                    // is 0, assigning 0 leaves the quantity at 0 and raises nothing, while
                    // assigning -3 stores 1.
                    if (value <= 0)
                    {
                        value = 1;
                    }
                    cantidad = value;
                    notify(nameof(Cantidad));
                    // TotalPartida is announced again because it multiplies this quantity. PXR,
                    // SurtidaParcialmente, TotalComision and the tax totals also depend on the
                    // quantity but are not announced here.
                    notify(nameof(TotalPartida));
                }
            }
            get
            {
                return this.cantidad;
            }
        }
        public float CantidadEsperada { get; set; }
        public bool SurtidaParcialmente
        {
            get
            {
                // True whenever some expected quantity is still pending, as computed by PXR.
                var SurtidaParcialmente = this.PXR > 0;
                return SurtidaParcialmente;
            }
        }
        public float PXR
        {
            get
            {
                var ExpectantedQuantity = this.CantidadEsperada;
                var SuppliedQuantity = this.cantidad;
                // Pending quantity, floored at zero. With 10 expected and 6 supplied it gives 4;
                // with 12 supplied it gives -2, which becomes 0.
                var PXR = ExpectantedQuantity - SuppliedQuantity;
                if (PXR < 0)
                {
                    PXR = 0;
                }
                return PXR;
            }
        }
        public string FolioFactura { get; set; }
        public string FolioEnlazado { get; set; }
        public string Producto
        {
            set
            {
                if (value != producto)
                {
                    producto = value;
                    notify(nameof(Producto));
                }
            }
            get
            {
                return this.producto;
            }
        }
        public string Descripcion
        {
            set
            {
                if (value != descripcion)
                {
                    descripcion = value;
                    notify(nameof(Descripcion));
                }
            }
            get
            {
                return this.descripcion;
            }
        }
        public int NumeroAlmacen
        {
            get
            {
                return this.numeroAlmacen;
            }
            set
            {
                if (value != numeroAlmacen)
                {
                    numeroAlmacen = value;
                    notify(nameof(NumeroAlmacen));
                }
            }
        }
        public string Unidad
        {
            set
            {
                if (value != unidad)
                {
                    unidad = value;
                    notify(nameof(Unidad));
                }
            }
            get
            {
                return this.unidad;
            }
        }
        public bool IsAssigned { get; set; }
        public int Esquema { get; set; }
        public float Existencia
        {
            set
            {
                if (value != existencia)
                {
                    existencia = value;
                    notify(nameof(Existencia));
                }
            }
            get
            {
                return this.existencia;
            }
        }
        public float Descuento
        {
            set
            {
                if (value != descuento)
                {
                    descuento = value;
                    notify(nameof(Descuento));
                }
            }
            get
            {
                return this.descuento;
            }
        }
        public float Ieps
        {
            set
            {
                if (value != ieps)
                {
                    ieps = value;
                    notify(nameof(Ieps));
                }
            }
            get
            {
                return this.ieps;
            }
        }
        public float Iva
        {
            set
            {
                if (value != iva)
                {
                    iva = value;
                    notify(nameof(Iva));
                }
            }
            get
            {
                return this.iva;
            }
        }
        public float TotalComision
        {
            get
            {
                // Comision is a percentage of the line total. For example, 5 units at 20 with
                // Comision 3 gives 100 * 0.03 = 3.
                var TotalComision = this.TotalPartida * (this.Comision / 100);
                return TotalComision;
            }
        }
        public float Comision
        {
            set
            {
                if (value != comision)
                {
                    comision = value;
                    notify(nameof(Comision));
                }
            }
            get
            {
                return this.comision;
            }
        }
        public float PrecioUnitario
        {
            set
            {
                if (value != precioUnitario)
                {
                    precioUnitario = value;
                    notify(nameof(PrecioUnitario));
                    notify(nameof(TotalPartida));
                }
            }
            get
            {
                return this.precioUnitario;
            }
        }
        public float PrecioConMargen { get; set; }
        public float Costo { get; set; }
        public float TotalPartida
        {
            get
            {
                // Gross line amount before discount and taxes, read from the backing fields: 4
                // units at 12.5 gives 50.
                var TotalPartidaReal = cantidad * precioUnitario;
                return TotalPartidaReal;
            }
        }

        public float TotalIeps
        {
            get
            {
                // The calculation itself is done by Impuesto from the unit price, quantity,
                // TotalDescuento and the IEPS rate.
                var TotalIeps = Impuesto.CalcularIeps(
                    this.PrecioUnitario,
                    this.Cantidad,
                    this.TotalDescuento,
                    this.Ieps
                    );
                return TotalIeps;
            }
        }
        public float TotalIva
        {
            get
            {
                // Uses the same inputs as TotalIeps plus the Iva rate; the IEPS rate is also
                // passed to Impuesto.
                var TotalIva = Impuesto.CalcularIva(
                    this.PrecioUnitario,
                    this.Cantidad,
                    this.TotalDescuento,
                    this.Ieps,
                    this.Iva
                    );
                return TotalIva;
            }
        }
        /// <summary>
        /// Plain stored value. Nothing in this class computes it from Descuento, Cantidad or
        /// PrecioUnitario, yet both tax totals read it.
        /// </summary>
        public float TotalDescuento { get; set; }
        public string TipoProd { get; set; }
        public int NumPartida { get; set; }
        public int IndexPartida { get; set; }
        public string Linea { get; set; }
        public bool IsBindingToDocument
        {
            get
            {
                return this.isBindingToDocument;
            }

            set
            {
                if (value != isBindingToDocument)
                {
                    isBindingToDocument = value;
                    notify(nameof(IsBindingToDocument));
                }
            }
        }
        public Observacion Observacion { get; set; }
        public TipoVenta TipoVenta { get; set; }
        #endregion
        #region <Factory>
        /// <summary>
        /// Maps a stored invoice row onto a new line. CantidadEsperada stays 0, so PXR is 0 and
        /// SurtidaParcialmente is false for lines built here. Existencia is forced to 0, and
        /// FolioFactura takes the row's document key. The setters call notify, but no handler can
        /// be attached yet, so nothing is raised.
        /// </summary>
        public static AltaFacturaSae_Partida FromPartidaFactF(PAR_FACTF partida)
        {
            AltaFacturaSae_Partida Model = new AltaFacturaSae_Partida();
            Model.IsAssigned = true;
            Model.IsBindingToDocument = true;

            Model.Cantidad = partida.CANT;
            Model.Producto = partida.CVE_ART;
            Model.Descripcion = partida.DESCR_ART;
            Model.TipoProd = partida.TIPO_PROD;
            Model.Unidad = partida.UNI_VENTA;
            Model.Existencia = 0;
            Model.Descuento = partida.DESC1;
            Model.Ieps = partida.IMPU1;
            Model.Iva = partida.IMPU4;
            Model.Comision = partida.COMI;
            Model.PrecioUnitario = partida.PREC;
            Model.Costo = partida.COST;
            Model.NumPartida = partida.NUM_PAR;
            Model.NumeroAlmacen = partida.NUM_ALM;
            Model.FolioFactura = partida.CVE_DOC;
            Model.Esquema = partida.CVE_ESQ;
            return Model;
        }
        /// <summary>
        /// Copies a quotation line and stores the quotation folio in FolioEnlazado.
        /// CantidadEsperada takes the source quantity, so PXR starts at 0 and turns positive once
        /// Cantidad is lowered; for example, 10 expected with 7 supplied leaves 3 pending. This
        /// factory does not copy Descripcion, Esquema or Observacion.
        /// </summary>
        public static AltaFacturaSae_Partida FromPartidaCotizacion(AltaCotizacionSae_Partida partida, string folioCotizacion)
        {
            AltaFacturaSae_Partida Model = new AltaFacturaSae_Partida();
            Model.IsAssigned = true;
            Model.IsBindingToDocument = true;
            Model.Cantidad = partida.Cantidad;
            Model.CantidadEsperada = partida.Cantidad;
            Model.Producto = partida.Producto;
            Model.TipoProd = partida.TipoProd;
            Model.Unidad = partida.Unidad;
            Model.Existencia = partida.Existencia;
            Model.Descuento = partida.Descuento;
            Model.Ieps = partida.Ieps;
            Model.Iva = partida.Iva;
            Model.Comision = partida.Comision;
            Model.PrecioUnitario = partida.PrecioUnitario;
            Model.Costo = partida.Costo;
            Model.NumPartida = partida.NumPartida;
            Model.NumeroAlmacen = partida.NumeroAlmacen;
            Model.FolioEnlazado = folioCotizacion;
            return Model;
        }
        /// <summary>
        /// Works like the quotation factory but also copies Esquema and the observation text.
        /// partida.Observacion must be non-null, or reading Content throws NullReferenceException.
        /// Only the text is copied, so the new line keeps its own Observacion object.
        /// </summary>
        public static AltaFacturaSae_Partida FromPartidaRemision(AltaFacturaRemisionSae_Partida partida, string folioRemision)
        {
            AltaFacturaSae_Partida Model = new AltaFacturaSae_Partida();
            Model.IsAssigned = true;
            Model.IsBindingToDocument = true;
            Model.Cantidad = partida.Cantidad;
            Model.CantidadEsperada = partida.Cantidad;
            Model.Producto = partida.Producto;
            Model.TipoProd = partida.TipoProd;
            Model.Unidad = partida.Unidad;
            Model.Existencia = partida.Existencia;
            Model.Descuento = partida.Descuento;
            Model.Ieps = partida.Ieps;
            Model.Iva = partida.Iva;
            Model.Comision = partida.Comision;
            Model.PrecioUnitario = partida.PrecioUnitario;
            Model.Costo = partida.Costo;
            Model.NumPartida = partida.NumPartida;
            Model.NumeroAlmacen = partida.NumeroAlmacen;
            Model.FolioEnlazado = folioRemision;
            Model.Observacion.Content = partida.Observacion.Content;
            Model.Esquema = partida.Esquema;
            return Model;
        }
        #endregion

    }
}
