/*
 * Holds a purchase document being registered: supplier data, dates, a document-wide discount and
 * an observable list of line items, with most editable fields raising PropertyChanged so a bound
 * view stays current. copyFrom loads header values from a COMPC record and a Proveedor. addPartida
 * turns ProductoOrdenCompra items into lines stamped with the current Folio, and the computed
 * totals are summed over those lines. Every entry in Partidas must be an AltaCompraSae_Partida,
 * because the totals and NumeroOrden cast each item and Cast throws on any other implementation.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;


namespace Model.Entities
{
    public class AltaCompraSae : IDocumentoBaseCompra, INotifyPropertyChanged
    {
        private string folio;
        private string claveProveedor;
        private string rfc;
        private string nombreProveedor;
        private int esquema;
        private float descuentoSugerido;
        private string referenciaProveedor;
        private string entregaA;
        private int numeroAlmacen;
        private DateTime fechaPag;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Partidas is created last. This works only because assigning 0 to DescuentoSugerido
        /// matches the field's default, so its setter skips the loop over Partidas while the list
        /// is still null.
        /// </summary>
        public AltaCompraSae()
        {
            this.Folio = "";
            this.ClaveProveedor = "";
            this.Rfc = "";
            this.NombreProveedor = "";
            this.NumeroAlmacen = 0;
            this.ReferenciaProveedor = "";
            this.FechaDoc = DateTime.Now;
            this.FechaRec = DateTime.Now;
            this.FechaPag = DateTime.Now;
            this.EntregaA = "";
            this.DescuentoSugerido = 0;
            // Created here so copyFrom can write Observacion.Clave without a null check.
            this.Observacion = new Observacion();
            this.Partidas = new ObservableCollection<IDocumentoBaseCompra_Partida>();
        }

        #region Initialization
        /// <summary>
        /// setProveedor runs first and sets FechaPag from the credit days, then the stored
        /// FECHA_PAG overwrites it, so the record's own payment date wins. Call this before
        /// addPartida, which stamps each line with the Folio set here.
        /// </summary>
        public void copyFrom(COMPC compC, Proveedor proveedor)
        {
            setProveedor(proveedor);
            this.Folio = compC.CVE_DOC;
            this.ReferenciaProveedor = compC.SU_REFER;
            this.EntregaA = compC.OBS_COND;
            this.DOC_ANT = compC.DOC_ANT;
            this.Observacion.Clave = compC.CVE_OBS;
            this.FechaPag = compC.FECHA_PAG;
        }

        public void addPartida(ProductoOrdenCompra producto)
        {
            AltaCompraSae_Partida partida = AltaCompraSae_Partida.from(producto, this.Folio);
            this.Partidas.Add(partida);
        }

        /// <summary>
        /// FechaPag is derived from FechaDoc, not from the current date: with DiasCred 30 it lands
        /// 30 days after the document date. FechaDoc raises no change event, so changing it later
        /// leaves FechaPag as it was.
        /// </summary>
        public void setProveedor(Proveedor proveedor)
        {
            this.ClaveProveedor = proveedor.Clave;
            this.Rfc = proveedor.Rfc;
            this.NombreProveedor = proveedor.Nombre;
            this.FechaPag = this.FechaDoc.AddDays(proveedor.DiasCred);
            this.Proveedor = proveedor;
        }
        #endregion

        /// <summary>
        /// Raises PropertyChanged for the given name when there is a subscriber; the setters call
        /// it only when the value actually changes.
        /// </summary>
        public void notify(String propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #region INotifyPropertyChanged Stuff

        public string Folio
        { get { return folio; }
            set { if (value != folio) { folio = value; notify("Folio"); } }
        }

        public int NumeroAlmacen
        { get { return numeroAlmacen; } 
            set { if (value != numeroAlmacen) { numeroAlmacen = value; notify("NumeroAlmacen"); } } 
        }

        public string ClaveProveedor
        { get { return claveProveedor; } 
            set { if (value != claveProveedor) { claveProveedor = value; notify("ClaveProveedor"); } } 
        }

        public string Rfc
        { get { return rfc; }
            set { if (value != rfc) { rfc = value; notify("Rfc"); } } 
        }

        public string NombreProveedor
        { 
            get { return nombreProveedor; } 
            set { if (value != nombreProveedor) { nombreProveedor = value; notify("NombreProveedor"); } } 
        }

        public string ReferenciaProveedor
        { get { return referenciaProveedor; } 
            set { if (value != referenciaProveedor) { referenciaProveedor = value; notify("ReferenciaProveedor"); } } 
        }
        
        public DateTime FechaDoc
        { get; set; }

        public DateTime FechaRec 
        { get; set; }

        public DateTime FechaPag
        { 
            get { return fechaPag; } 
            set { if (value != fechaPag) { fechaPag = value; notify("FechaPag"); } } 
        }

        public string EntregaA
        { get { return entregaA; } 
            set { if (value != entregaA) { entregaA = value; notify("EntregaA"); } } 
        }

        public int Esquema
        { get { return esquema; } 
            set { if (value != esquema) { esquema = value; notify("Esquema"); } } 
        }

        /// <summary>
        /// Setting the header discount overwrites Descuento on every existing line. Lines added
        /// later keep the discount they were built with.
        /// </summary>
        public float DescuentoSugerido
        { get { return descuentoSugerido; }
            set { if (value != descuentoSugerido) { descuentoSugerido = value;

            notify("DescuentoSugerido");

                foreach (IDocumentoBaseCompra_Partida p in Partidas) {
                    p.Descuento = this.descuentoSugerido;
                }

            } } 
        }
        #endregion

        /// <summary>
        /// Picks the smallest non-null FolioOrden among the lines by string order, so "12" comes
        /// before "9". When no line has one, or the chosen one is empty, it falls back to DOC_ANT.
        /// </summary>
        public String NumeroOrden
        { 
            get {
                String NUM_REQ = "";
                AltaCompraSae_Partida p = Partidas.Cast<AltaCompraSae_Partida>().Where(par => par.FolioOrden != null).OrderBy((par)=> par.FolioOrden).FirstOrDefault();
                NUM_REQ = p == null ? null : p.FolioOrden;

                if (String.IsNullOrEmpty(NUM_REQ) || NUM_REQ == "") {
                    NUM_REQ = DOC_ANT;
                }

                return NUM_REQ;
            }
        }

        public float TotalIva
        {
            get
            {
                float total = Partidas.Cast<AltaCompraSae_Partida>().Sum(p => p.TotalIva);
                return total;
            }
        }

        public float TotalIeps
        {
            get
            {
                float total = Partidas.Cast<AltaCompraSae_Partida>().Sum(p => p.TotalIeps);
                return total;
            }
        }

        public float TotalDescuento
        {
            get
            {
                float total = Partidas.Cast<AltaCompraSae_Partida>().Sum(p => p.TotalDescuento);
                return total;
            }
        }

        public float Subtotal
        {
            get
            {
                float subtotal = Partidas.Cast<AltaCompraSae_Partida>().Sum(p => p.TotalPartida);
                return subtotal;
            }
        }

        /// <summary>
        /// Example: Subtotal 100, TotalDescuento 10, TotalIeps 8 and TotalIva 15 give 100 - 10 + 8
        /// + 15 = 113. Each part re-sums all lines on every read.
        /// </summary>
        public float Importe
        {
            get
            {
                float importe = this.Subtotal - this.TotalDescuento + this.TotalIeps + this.TotalIva;
                return importe;
            }
        }

        #region Propiedades
        public String DOC_ANT
        { get; set; }
        public Proveedor Proveedor 
        { get; set; }
        public Observacion Observacion
        { get; set; }
        public ObservableCollection<IDocumentoBaseCompra_Partida> Partidas
        { get; set; }
        public int PartidasOriginales
        { get; set; }
        #endregion
    }
}
