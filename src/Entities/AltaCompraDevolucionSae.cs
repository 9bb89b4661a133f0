/*
 * Holds the header of a supplier return as an observable object for binding. Its setters raise
 * PropertyChanged only when a value actually changes. Its totals are not stored but recomputed
 * from the lines in Partidas on every read. The supplier fields are filled by setProveedor, either
 * directly or through copyFrom, which also takes the folio and reference from a COMPD record.
 * Setting DescuentoSugerido pushes the same percentage into every line already in Partidas, while
 * lines added afterwards keep their own discount.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Model;

namespace Model.Entities
{
    public class AltaCompraDevolucionSae : IDocumentoBaseCompra, INotifyPropertyChanged
    {
        #region struct
        private string folioDevolucion;
        private string claveProveedor;
        private string rfc;
        private string nombreProveedor;        
        private float esquema;
        private float descuentoSugerido;
        private string referenciaProveedor;
        private string entregarA;
        private int numeroAlmacen;                
        #endregion

        #region interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region constructor        
        /// <summary>
        /// Strings start empty and both dates start at the current time, so bound fields do not
        /// begin as null. DescuentoSugerido and NumeroAlmacen are assigned 0, which equals their
        /// field defaults, so those setters see no change and raise nothing. This also keeps the
        /// discount loop from running before Partidas is created two lines later. TipoDevolucion
        /// and Proveedor stay null until copyFrom or setProveedor runs.
        /// </summary>
        public AltaCompraDevolucionSae()
        {
            this.FolioDevolucion = "";
            this.ClaveProveedor = "";
            this.Rfc = "";
            this.NombreProveedor = "";
            this.ReferenciaProveedor = "";
            this.FechaDoc = DateTime.Now;
            this.FechaRec = DateTime.Now;
            this.EntregarA = "";
            this.DescuentoSugerido = 0f;
            this.NumeroAlmacen = 0;
            this.Observacion = new Observacion();
            this.Partidas = new ObservableCollection<IDocumentoBaseCompra_Partida>();
        }
        #endregion

        #region methods
        /// <summary>
        /// The supplier is applied first, then the document fields. Both compD and proveedor are
        /// dereferenced, so both must be non-null.
        /// </summary>
        public void copyFrom(COMPD compD, Proveedor proveedor)
        {
            this.setProveedor(proveedor);
            this.FolioDevolucion = compD.CVE_DOC;
            this.ReferenciaProveedor = compD.SU_REFER;
            // A COMPD whose DOC_ANT is null or empty becomes "Directa". Any other DOC_ANT value
            // becomes "Compra".
            this.TipoDevolucion = string.IsNullOrEmpty(compD.DOC_ANT) ? "Directa" : "Compra";
        }
        /// <summary>
        /// Copies the supplier's key, RFC and name into the notifying properties and also keeps the
        /// whole Proveedor object. proveedor must be non-null.
        /// </summary>
        public void setProveedor(Proveedor proveedor)
        {
            this.ClaveProveedor = proveedor.Clave;
            this.Rfc = proveedor.Rfc;
            this.NombreProveedor = proveedor.Nombre;
            this.Proveedor = proveedor;
        }
        #endregion

        #region event methods
        /// <summary>
        /// Raises PropertyChanged for the given name and does nothing when there are no
        /// subscribers. Every notifying setter in this class passes its own property name here.
        /// </summary>
        public void notify(string propName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion

        #region properties
        public string FolioDevolucion { get {
            return folioDevolucion;
        } set {

            if (value != folioDevolucion)
            {
                folioDevolucion = value;
                notify("FolioDevolucion");
            }
        } }
        public int NumeroAlmacen { get {
            return numeroAlmacen;
        } set { 
            if(value != this.numeroAlmacen)
            {
                this.numeroAlmacen = value;
                this.notify("NumeroAlmacen");
            }
        } }
        public string ClaveProveedor { get {
            return claveProveedor;
        } set {

            if (value != claveProveedor)
            {
                claveProveedor = value;
                notify("ClaveProveedor");
            }
        } }
        public string Rfc { get {
            return rfc;
        } set {

            if (value != rfc)
            {
                rfc = value;
                notify("Rfc");
            }
        } }
        public string NombreProveedor { get {
            return nombreProveedor;
        } set {

            if (value != nombreProveedor)
            {
                nombreProveedor = value;
                notify("NombreProveedor");
            }
        } }
        public string ReferenciaProveedor { get {
            return referenciaProveedor;
        } set {

            if (value != referenciaProveedor)
            {
                referenciaProveedor = value;
                notify("ReferenciaProveedor");
            }
        } }
        public DateTime FechaDoc { get; set; }
        public DateTime FechaRec { get; set; }
        public string EntregarA { get {
            return entregarA;
        } set {
            if (value != entregarA)
            {
                entregarA = value;
                notify("EntregarA");
            }
        } }
        public float Esquema { get {
            return esquema;
        } set {
            if (value != esquema)
            {
                esquema = value;
                notify("Esquema");
            }
        } }
        public float DescuentoSugerido {
            get {
                return descuentoSugerido;
            }
            set {
                if(value != this.descuentoSugerido)
                {
                    this.descuentoSugerido = value;
                    notify("DescuentoSugerido");
                    foreach(var partida in this.Partidas)
                    {
                        partida.Descuento = descuentoSugerido;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the smallest FolioCompra among the lines under the default string ordering. It
        /// returns null when Partidas is empty, through FirstOrDefault and the ?. operator. Every
        /// line must be an AltaCompraDevolucionSae_Partida, or Cast throws InvalidCastException.
        /// </summary>
        public string NumeroCompra
        {
            get {
                string a = "";
                AltaCompraDevolucionSae_Partida p = this.Partidas.Cast<AltaCompraDevolucionSae_Partida>().OrderBy(m => m.FolioCompra).FirstOrDefault();
                a = p?.FolioCompra;
                return a; 
            }
        }
        /// <summary>
        /// These sums are taken from the lines on every read and raise no notification of their
        /// own, so a view must re-read them after the lines change.
        /// </summary>
        public float TotalIva { get {
                float a = this.Partidas.Cast<AltaCompraDevolucionSae_Partida>().Sum(p => p.TotalIva);
                return a;
            } }
        public float TotalIeps { get {
                float a = this.Partidas.Cast<AltaCompraDevolucionSae_Partida>().Sum(p => p.TotalIeps);
                return a;
            } }
        public float TotalDescuento { get {
                float a = this.Partidas.Cast<AltaCompraDevolucionSae_Partida>().Sum(p => p.TotalDescuento);
                return a;
            } }
        public float Subtotal { get {
                float a = this.Partidas.Cast<AltaCompraDevolucionSae_Partida>().Sum(p => p.TotalPartida);
                return a;
            } }
        /// <summary>
        /// Example: Subtotal 100, TotalDescuento 10, TotalIeps 0 and TotalIva 14.4 give an Importe
        /// of 104.4.
        /// </summary>
        public float Importe { get {
                float a = this.Subtotal - this.TotalDescuento + this.TotalIeps + this.TotalIva;
                return a;
            } }
        public int PartidasOriginales { get; set; }
        public string TipoDevolucion { get; set; }
        public Proveedor Proveedor { get; set; }
        public Observacion Observacion { get; set; }
        public ObservableCollection<IDocumentoBaseCompra_Partida> Partidas { get; set; }
        #endregion
    }    
}
