/*
 * Holds a quotation being prepared: customer address data, salesperson, sale type, a document-wide
 * discount and commission, and an observable list of quotation lines, with most editable fields
 * raising PropertyChanged. copyFrom fills the header from a FACTC record, a ClienteSae and a VEND
 * through setCliente and setVendedor. Setting Descuento or Comision pushes the value onto each
 * existing line. The totals are summed from the lines on every read, and all but TotalComision
 * cast each line to AltaCotizacionSae_Partida, so Cast throws if another implementation is in the
 * list.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;


namespace Model.Entities
{
    public class AltaCotizacionSae : IDocumentoBaseFactura, INotifyPropertyChanged
    {
        private string folio;
        private string rfc;
        private string calle;
        private string colonia;
        private string codigoPostal;
        private string condicion;
        private string poblacion;
        private string claveCliente;
        private string nombreCliente;
        private string numeroExterior;
        private string numeroInterior;
        private string pais;
        private int esquema;
        private string nombreVendedor;
        private string claveVendedor;
        private int tipoVenta;
        private float comision;
        private float descuento;
        private String suPedido;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Partidas is assigned last. Descuento = 0 still runs because it equals the field's
        /// default, so the setter returns before touching the null list; a nonzero default set
        /// above that point would throw.
        /// </summary>
        public AltaCotizacionSae()
        {
            //Propiedades Manejables
            this.Folio = "";
            this.ClaveCliente = "";
            this.Rfc = "";
            this.NombreCliente = "";
            

            //Propiedades no manejables por UI
            this.Fecha = DateTime.Now;
            // Fecha and Entrega start at the current time, Almacen at 1 and TipoVenta at 5.
            // copyFrom leaves all of these untouched.
            this.Entrega = DateTime.Now;
            this.Descuento = 0;
            this.Almacen = 1;
            this.Observacion = new Observacion();
            this.TipoVenta = 5;
            this.SuPedido = "";
            this.Condicion = "";

            Partidas = new ObservableCollection<IDocumentoBaseFactura_Partida>();
        }

        #region Initialization

        /// <summary>
        /// cliente must be non-null because setCliente reads its fields directly. A null vendedor
        /// only blanks the salesperson fields.
        /// </summary>
        public void copyFrom(FACTC factC, ClienteSae cliente, VEND vendedor)
        {
            //Se Copian valores del SAE
            setCliente(cliente);
            setVendedor(vendedor);
            this.Folio = factC.CVE_DOC;
            this.Condicion = factC.CONDICION;
            this.SuPedido = factC.CVE_PEDI;
        }

        #endregion


        #region Misc. Methods

        /// <summary>
        /// Copies the customer's key, RFC and address fields one by one and keeps the whole
        /// ClienteSae. cliente is dereferenced without a check.
        /// </summary>
        public void setCliente(ClienteSae cliente)
        {
            this.ClienteSae = cliente;
            this.ClaveCliente = cliente.CLAVE;
            this.Rfc = cliente.RFC;
            this.Calle = cliente.CALLE;            
            this.Colonia = cliente.COLONIA;
            this.CodigoPostal = cliente.CODIGO;
            this.NombreCliente = cliente.NOMBRE;
            this.Poblacion = cliente.MUNICIPIO;
            this.NumeroExterior = cliente.NUMEXT;
            this.NumeroInterior = cliente.NUMINT;
            this.Pais = cliente.PAIS;            
        }

        /// <summary>
        /// A null vendedor, or a null NOMBRE or CVE_VEND, becomes an empty string, so the bound
        /// name and key are never null after this call. Vend itself may still be stored as null.
        /// </summary>
        public void setVendedor(VEND vend)
        {
            this.Vend = vend;
            this.NombreVendedor = vend == null || vend.NOMBRE == null ? "" : vend.NOMBRE;
            this.ClaveVendedor = vend == null || vend.CVE_VEND == null ? "" : vend.CVE_VEND;
        }

        #endregion

        public void notify(String propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #region INotifyPropertyChanged Stuff
        
        public string Folio 
        {
            get { return folio; }
            set { if (value != folio) { folio = value; notify("Folio"); } }
        }

        public string ClaveCliente
        {
            get { return claveCliente; }
            set { if (value != claveCliente) { claveCliente = value; notify("ClaveCliente"); } }
        }

        public string Rfc 
        { 
            get { return rfc; } 
            set { if (value != rfc) { rfc = value; notify("Rfc"); } } 
        }

        public string Calle
        {
            get { return calle; }
            set { if (value != calle) { calle = value; notify("Calle"); } }
        }

        public string Colonia
        {
            get { return colonia; }
            set { if (value != colonia) { colonia = value; notify("Colonia"); } }
        }

        public string CodigoPostal
        {
            get { return codigoPostal; }
            set { if (value != codigoPostal) { codigoPostal = value; notify("CodigoPostal"); } }
        }

        public string Condicion
        {
            get { return condicion; }
            set { if (value != condicion) { condicion = value; notify("Condicion"); } }
        }

        public string Poblacion
        {
            get { return poblacion; }
            set { if (value != poblacion) { poblacion = value; notify("Poblacion"); } }
        }

        public string NombreCliente
        {
            get { return nombreCliente; }
            set { if (value != nombreCliente) { nombreCliente = value; notify("NombreCliente"); } }
        }

        public DateTime Fecha
        { get; set; }

        public string NumeroExterior
        {
            get { return numeroExterior; }
            set { if (value != numeroExterior) { numeroExterior = value; notify("NumeroExterior"); } }
        }

        public string NumeroInterior
        {
            get { return numeroInterior; }
            set { if (value != numeroInterior) { numeroInterior = value; notify("NumeroInterior"); } }
        }

        public string Pais
        {
            get { return pais; }
            set { if (value != pais) { pais = value; notify("Pais"); } }
        }

        public DateTime Entrega
        { get; set; }

        public int Almacen
        { get; set; }

        public string SuPedido
        {
            get { return suPedido; }
            set { if (value != suPedido) { suPedido = value; notify("SuPedido"); } }
        }

        public int Esquema
        {
            get { return esquema; }
            set { if (value != this.Esquema) { esquema = value; notify("Esquema"); } }
        }

        /// <summary>
        /// Overwrites Descuento on every current line. On AltaCotizacionSae_Partida that field is
        /// only stored: its TotalDescuento is a separate settable value, so this setter alone does
        /// not change the document's TotalDescuento.
        /// </summary>
        public float Descuento
        {
            get { return descuento; }
            set { 
                if (value != descuento) { 
                    descuento = value; 
                    notify("Descuento");

                    foreach (IDocumentoBaseFactura_Partida p in Partidas) {
                        p.Descuento = this.descuento;
                    }
                
                }
            }
        }

        /// <summary>
        /// The setter is private, so only setVendedor updates the name, while ClaveVendedor stays
        /// publicly settable.
        /// </summary>
        public string NombreVendedor
        {
            get { return nombreVendedor; }
            private set { 
                if (value != nombreVendedor) { 
                    nombreVendedor = value; notify("NombreVendedor");
                } 
            }
        }

        public string ClaveVendedor
        {
            get { return claveVendedor; }
            set { if (value != claveVendedor) { claveVendedor = value; notify("ClaveVendedor"); } }
        }

        /// <summary>
        /// As with Descuento, the new commission is copied onto every existing line. Lines added
        /// afterwards keep their own value.
        /// </summary>
        public float Comision
        { get { return comision; }
            set { if (value != comision) { comision = value; 
            notify("Comision");

                foreach (IDocumentoBaseFactura_Partida p in Partidas) {
                    p.Comision = this.comision;
                }
            
            } }
        }

        public int TipoVenta
        {
            get { return tipoVenta; }
            set { if (value != tipoVenta) { tipoVenta = value; notify("TipoVenta"); } }
        }
        #endregion

        //Calculados
        public float TotalIva 
        { 
            // Recomputed on each read. None of the totals raise PropertyChanged, so views bound to
            // them are not told when lines change.
            get {
                float iva = Partidas.Cast<AltaCotizacionSae_Partida>().Sum(p => p.TotalIva);
                return iva;
            } 
        }
        
        public float TotalIeps
        { 
            get {
                float ieps = Partidas.Cast<AltaCotizacionSae_Partida>().Sum(p => p.TotalIeps);
                return ieps;
            } 
        }

        public float TotalDescuento
        { 
            get {
                float totalDescuento = Partidas.Cast<AltaCotizacionSae_Partida>().Sum(p => p.TotalDescuento);
                return totalDescuento;
            }
        }

        /// <summary>
        /// Each line's TotalPartida is quantity times unit price, before any discount.
        /// </summary>
        public float Subtotal 
        { 
            get {
                float subtotal = Partidas.Cast<AltaCotizacionSae_Partida>().Sum(p => p.TotalPartida);
                return subtotal;
            } 
        }

        /// <summary>
        /// Example: Subtotal 200, TotalDescuento 20, TotalIeps 0 and TotalIva 28.8 give 200 - 20 +
        /// 0 + 28.8 = 208.8.
        /// </summary>
        public float Importe 
        { 
            get {
                float importe = this.Subtotal - this.TotalDescuento + this.TotalIeps + this.TotalIva;
                return importe;
            } 
        }

        /// <summary>
        /// Adds the Comision value of each line through the interface, without casting: three lines
        /// at 5 give 15. Right after the header Comision setter runs, this equals the header value
        /// times the line count.
        /// </summary>
        public float TotalComision
        { 
            get {
                float comision = Partidas.Sum(p => p.Comision);
                return comision;
            } 
        }

        #region Properties
        public ClienteSae ClienteSae 
        { get; set; }
        public VEND Vend
        { get; set; }
        public Observacion Observacion
        { get; set; }
        public ObservableCollection<IDocumentoBaseFactura_Partida> Partidas
        { get; set; }
        #endregion
    }
}
