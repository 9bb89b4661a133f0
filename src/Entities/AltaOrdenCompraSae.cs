/*
 * Models a purchase order header with supplier data, dates, a suggested discount and a collection
 * of lines, raising PropertyChanged for most header fields when they change. addPartida creates
 * each line and stamps it with the Folio current at that moment. The header totals are summed on
 * demand from the lines, and every line must be an AltaOrdenCompraSae_Partida. Setting
 * DescuentoSugerido pushes the value into every line already present. copyFrom fills the header
 * from a stored order record, and clone copies the header without its lines.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Model.Entities
{
    public class AltaOrdenCompraSae : IDocumentoBaseCompra, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Strings start empty rather than null, and both dates start at the current local time.
        /// Partidas starts as an empty collection, so every total evaluates to 0 before any line is
        /// added.
        /// </summary>
        public AltaOrdenCompraSae() {
            Folio = "";
            ClaveProveedor = "";
            Rfc = "";
            NombreProveedor = "";
            NumeroAlmacen = 0;
            ReferenciaProveedor = "";
            ReferenciaPortal = "";
            FechaDoc = DateTime.Now;
            FechaRec = DateTime.Now;
            EntregaA = "";
            DescuentoSugerido = 0;
            Observacion = new Observacion();
            Partidas = new ObservableCollection<IDocumentoBaseCompra_Partida>();
        }
        #region <Functions>
        /// <summary>
        /// Supplier fields are filled first through setProveedor; then the folio, supplier
        /// reference and delivery text come from the record. NumeroAlmacen, the dates and the lines
        /// are left untouched.
        /// </summary>
        public void copyFrom(COMPO compO, Proveedor proveedor)
        {
            setProveedor(proveedor);
            Folio = compO.CVE_DOC;
            ReferenciaProveedor = compO.SU_REFER;
            EntregaA = compO.OBS_COND;
        }
        /// <summary>
        /// The new line copies Folio at creation time, so lines added before the folio is set keep
        /// the earlier value. The line's discount comes from the product, not from
        /// DescuentoSugerido.
        /// </summary>
        public void addPartida(ProductoOrdenCompra producto)
        {
            var partida = AltaOrdenCompraSae_Partida.from(producto, this.Folio);
            this.Partidas.Add(partida);
        }
        public void setProveedor(Proveedor proveedor)
        {
            // A null supplier clears all three supplier fields to empty strings and leaves
            // Proveedor null instead of throwing.
            ClaveProveedor = proveedor?.Clave ?? string.Empty;
            Rfc = proveedor?.Rfc ?? string.Empty;
            NombreProveedor = proveedor?.Nombre ?? string.Empty;
            this.Proveedor = proveedor;
        }

        public void notify(string propName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion
        #region <Factory>
        /// <summary>
        /// Copies header values into a fresh instance. Proveedor and Observacion are reference
        /// assignments, so the clone shares those objects with the source. Partidas stays the new
        /// empty collection, so the clone has no lines, and assigning DescuentoSugerido touches no
        /// line.
        /// </summary>
        public AltaOrdenCompraSae clone()
        {
            var model = new AltaOrdenCompraSae();
            model.Folio = this.Folio;
            model.NumeroAlmacen = this.NumeroAlmacen;
            model.ClaveProveedor = this.ClaveProveedor;
            model.Rfc = this.Rfc;
            model.NombreProveedor = this.NombreProveedor;
            model.ReferenciaPortal = this.ReferenciaPortal;
            model.ReferenciaProveedor = this.ReferenciaProveedor;
            model.FechaDoc = this.FechaDoc;
            model.FechaRec = this.FechaRec;
            model.EntregaA = this.EntregaA;
            model.Esquema = this.Esquema;
            model.TipoOrden = this.TipoOrden;
            model.TipoPedido = this.TipoPedido;
            model.DescuentoSugerido = this.DescuentoSugerido;
            model.Proveedor = this.Proveedor;
            model.Observacion = this.Observacion;
            return model;
        }
        #endregion
        #region <Properties>
        private string folio;
        private string claveProveedor;
        private string rfc;
        private string nombreProveedor;
        private float esquema;
        private float descuentoSugerido;
        private string referenciaProveedor;
        private string referenciaPortal;
        private string entregaA;
        private int numeroAlmacen;
        public string Folio
        {
            get
            {
                return folio;
            }

            set
            {
                if (value != folio)
                {
                    folio = value;
                    notify(nameof(Folio));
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
                if (value != numeroAlmacen)
                {
                    numeroAlmacen = value;
                    notify(nameof(NumeroAlmacen));
                }
            }
        }
        public string ClaveProveedor
        {
            get
            {
                return claveProveedor;
            }

            set
            {
                if (value != claveProveedor)
                {
                    claveProveedor = value;
                    notify(nameof(ClaveProveedor));
                }
            }
        }
        public string Rfc
        {
            get
            {
                return rfc;
            }

            set
            {
                if (value != rfc)
                {
                    rfc = value;
                    notify(nameof(Rfc));
                }
            }
        }
        public string NombreProveedor
        {
            get
            {
                return nombreProveedor;
            }

            set
            {
                if (value != nombreProveedor)
                {
                    nombreProveedor = value;
                    notify(nameof(NombreProveedor));
                }
            }
        }
        public string ReferenciaPortal
        {
            get
            {
                return referenciaPortal;
            }

            set
            {
                if (value != referenciaPortal)
                {
                    referenciaPortal = value;
                    notify(nameof(ReferenciaPortal));
                }
            }
        }
        public string ReferenciaProveedor
        {
            get
            {
                return referenciaProveedor;
            }

            set
            {
                if (value != referenciaProveedor)
                {
                    referenciaProveedor = value;
                    notify(nameof(ReferenciaProveedor));
                }
            }
        }
        public DateTime FechaDoc { get; set; }
        public DateTime FechaRec { get; set; }
        public string EntregaA
        {
            get
            {
                return entregaA;
            }

            set
            {
                if (value != entregaA)
                {
                    entregaA = value;
                    notify(nameof(EntregaA));
                }
            }
        }
        public float Esquema
        {
            get
            {
                return esquema;
            }

            set
            {
                if (value != esquema)
                {
                    esquema = value;
                    notify(nameof(Esquema));
                }
            }
        }
        public string TipoOrden { get; set; }
        public string TipoPedido { get; set; }
        public float DescuentoSugerido
        {
            set
            {
                if (value != descuentoSugerido)
                {
                    descuentoSugerido = value;
                    notify(nameof(DescuentoSugerido));
                    // Overwrites Descuento on each line present now; lines added later keep their
                    // own discount. On an AltaOrdenCompraSae_Partida with UseDescuentoEnCascada
                    // set, the getter keeps returning the cascade percentage despite this
                    // assignment.
                    foreach (IDocumentoBaseCompra_Partida item in Partidas)
                    {
                        item.Descuento = descuentoSugerido;
                    }
                }
            }
            get { return this.descuentoSugerido; }
        }
        public float TotalIva
        {
            get
            {
                // Cast throws InvalidCastException if Partidas holds any other implementation of
                // IDocumentoBaseCompra_Partida; the same applies to the totals below. None of
                // these totals raises PropertyChanged, so bound views have to read them again.
                var TotalIva = this.Partidas.Cast<AltaOrdenCompraSae_Partida>().Sum(p => p.TotalIva);
                return TotalIva;
            }
        }
        public float TotalIeps
        {
            get
            {
                var TotalIeps = this.Partidas.Cast<AltaOrdenCompraSae_Partida>().Sum(p => p.TotalIeps);
                return TotalIeps;
            }
        }
        public float TotalDescuento
        {
            get
            {
                var TotalDescuento = this.Partidas.Cast<AltaOrdenCompraSae_Partida>().Sum(p => p.TotalDescuento);
                return TotalDescuento;
            }
        }
        public float Subtotal
        {
            get
            {
                // Gross amount: the sum of each line's Cantidad times CostoPorUnidad.
                var Subtotal = this.Partidas.Cast<AltaOrdenCompraSae_Partida>().Sum(p => p.TotalPartida);
                return Subtotal;
            }
        }
        public float Importe
        {
            get
            {
                // Example: subtotal 100, discount 10, IEPS 0 and IVA 14.4 give 104.4. Each of the
                // four terms enumerates Partidas again.
                float Importe = Subtotal - TotalDescuento + TotalIeps + TotalIva;
                return Importe;
            }
        }
        public Proveedor Proveedor { get; set; }
        public Observacion Observacion { get; set; }
        public ObservableCollection<IDocumentoBaseCompra_Partida> Partidas { get; set; }
        #endregion
    }
}
