/*
 * Holds the header of a customer return against an invoice, with customer and salesperson data
 * copied into notifying properties for binding. setCliente and setVendedor fill those properties,
 * either directly or through one of the two copyFrom overloads. Those overloads take the remaining
 * fields from an AltaFacturaSae invoice or from a stored FACTD record. When Descuento, Comision or
 * TipoVenta changes, the new value is pushed to every line already in Partidas. Every total,
 * including the customer balance after the return, is recomputed from the lines on each read.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Model;

namespace Model.Entities
{
    public class AltaFacturaDevolucionSae : IDocumentoBaseFactura, INotifyPropertyChanged
    {
        #region struct
        private string folio; 
        private string rfc; 
        private string calle; 
        private string colonia;
        private string codigoPostal;
        private string condicion;
        private string suPedido;
        private string poblacion;
        private string claveCliente;
        private string nombreCliente;
        private string numeroExterior;
        private string numeroInterior;
        private string pais;
        private int esquema;
        private string nombreVendedor;
        private string claveVendedor;
        private TipoVenta tipoVenta = null;
        private float comision;
        private float descuento;
        #endregion

        #region interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region constructor        
        /// <summary>
        /// Descuento and TipoVenta are assigned values equal to their field defaults before
        /// Partidas exists. Their setters therefore see no change and never reach the line loops.
        /// NumeroAlmacen starts at 1. ClienteSae, Vend and the address fields stay null until
        /// setCliente and setVendedor run.
        /// </summary>
        public AltaFacturaDevolucionSae()
        {
            this.Folio = "";
            this.ClaveCliente = "";
            this.Rfc = "";
            this.Condicion = "";
            this.NombreCliente = "";
            this.Fecha = DateTime.Now;
            this.Entrega = DateTime.Now;
            this.Descuento = 0f;
            this.NumeroAlmacen = 1;
            this.Observacion = new Observacion();
            this.TipoVenta = null;
            this.Partidas = new ObservableCollection<IDocumentoBaseFactura_Partida>();
        }
        #endregion

        #region methods
        /// <summary>
        /// Takes the customer, salesperson, Condicion and SuPedido from an invoice and leaves Folio
        /// unchanged. altaFacturaSae.ClienteSae must be non-null because setCliente dereferences
        /// it. Vend may be null.
        /// </summary>
        public void copyFrom(AltaFacturaSae altaFacturaSae)
        {
            this.setCliente(altaFacturaSae.ClienteSae);
            this.setVendedor(altaFacturaSae.Vend);
            this.Condicion = altaFacturaSae.Condicion;
            this.SuPedido = altaFacturaSae.SuPedido;
        }
        /// <summary>
        /// Loads a saved return from its FACTD header, after first applying the customer and
        /// salesperson. CVE_DOC becomes Folio, CONDICION becomes Condicion and CVE_PEDI becomes
        /// SuPedido.
        /// </summary>
        public void copyFrom(FACTD factD, ClienteSae cliente, VEND vendedor)
        {
            this.setCliente(cliente);
            this.setVendedor(vendedor);
            this.Folio = factD.CVE_DOC;
            this.Condicion = factD.CONDICION;
            this.SuPedido = factD.CVE_PEDI;
        }
        /// <summary>
        /// Copies the customer fields one by one into notifying properties: MUNICIPIO goes to
        /// Poblacion and CODIGO to CodigoPostal. It also keeps the object, which NuevoSaldoCliente
        /// reads later. cliente must be non-null.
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
        public void setVendedor(VEND vend)
        {
            // A null vend is accepted: the name and key both become empty strings, and Vend is
            // stored as null.
            this.NombreVendedor = vend?.NOMBRE ?? "";
            this.ClaveVendedor= vend?.CVE_VEND ?? "";
            this.Vend = vend;
        }
        #endregion

        #region event methods
        public void notify(string propName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion

        #region properties
        public string Folio { get {
            return folio;
        } set {
            if (value != folio)
            {
                folio = value;
                notify("Folio");
            }
        } }
        public string ClaveCliente { get {
            return claveCliente;
        } set {
            if (value != claveCliente)
            {
                claveCliente = value;
                notify("ClaveCliente");
            }
        } }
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
                    notify("Rfc");
                }
            }
        }
        public string Calle
        {
            get {
                return calle;
            }
            set
            {
                if (value != calle)
                {
                    calle = value;
                    notify("Calle");
                }
            }
        }
        public string Colonia
        {
            get
            {
                return colonia;
            }
            set
            {
                if (value != colonia)
                {
                    colonia = value;
                    notify("Colonia");
                }
            }
        }
        public string CodigoPostal
        {
            get { return codigoPostal; }
            set {
                if(value != codigoPostal)
                {
                    codigoPostal = value;
                    notify("CodigoPostal");
                }
            }
        }
        public string Condicion
        {
            get { return condicion; }
            set
            {
                if (value != condicion)
                {
                    condicion = value;
                    notify("Condicion");
                }
            }
        }
        public string Poblacion
        {
            get { return poblacion; }
            set
            {
                if (value != poblacion)
                {
                    poblacion = value;
                    notify("Poblacion");
                }
            }
        }
        public string NombreCliente
        {
            get { return nombreCliente; }
            set
            {
                if (value != nombreCliente)
                {
                    nombreCliente = value;
                    notify("NombreCliente");
                }
            }
        }
        public DateTime Fecha { get; set; }
        public string NumeroExterior { get {
            return numeroExterior;
        } set {
            if (value != numeroExterior)
            {
                numeroExterior = value;
                notify("NumeroExterior");
            }
        } }
        public string NumeroInterior { get {
            return numeroInterior;
        } set {
            if (value != numeroInterior)
            {
                numeroInterior = value;
                notify("NumeroInterior");
            }
        } }
        public string Pais { get {
            return pais;
        } set {
            if (value != pais)
            {
                pais = value;
                notify("Pais");
            }
        } }
        public DateTime Entrega { get; set; }
        public int NumeroAlmacen { get; set; }
        public string SuPedido { get {
            return suPedido;
        } set {
            if (value != suPedido)
            {
                suPedido = value;
                notify("SuPedido");
            }
        } }
        public int Esquema { get {
            return esquema;
        } set {
            if (value != Esquema)
            {
                esquema = value;
                notify("Esquema");
            }
        } }
        public float Descuento {
            get {
                return descuento;
            }
            set {
                if(value != descuento)
                {
                    descuento = value;
                    notify("Descuento");
                    // Overwrites the Descuento of every current line with the header percentage,
                    // and lines added later are not touched. Partidas must be non-null here, or
                    // foreach throws.
                    foreach (var p in Partidas)
                    {
                        p.Descuento = this.descuento;
                    }
                }
            }
        }
        public string NombreVendedor
        {
            get { return nombreVendedor; }
            // The setter is private, so the name can change only through setVendedor.
            private set
            {
                if (value != nombreVendedor)
                {
                    nombreVendedor = value;
                    notify("NombreVendedor");
                }
            }
        }
        public string ClaveVendedor
        {
            get { return claveVendedor; }
            set
            {
                if (value != claveVendedor)
                {
                    claveVendedor = value;
                    notify("ClaveVendedor");
                }
            }
        }
        public float Comision
        {
            get { return comision; }
            set
            {
                if (value != comision)
                {
                    comision = value;
                    notify("Comision");
                    // Every line receives the same Comision, so TotalComision becomes the line
                    // count × comision. For example, 3 lines at 5 give 15.
                    foreach(var p in Partidas)
                    {
                        p.Comision = this.comision;
                    }
                }
            }
        }
        public TipoVenta TipoVenta
        {
            get { return tipoVenta; }
            set
            {
                if (value != tipoVenta)
                {
                    tipoVenta = value;
                    notify("TipoVenta");
                    // Unlike the Descuento and Comision loops, this one checks Partidas for null,
                    // so TipoVenta can be assigned before the collection exists.
                    if (Partidas != null)
                    {
                        foreach (var p in Partidas)
                        {
                            p.TipoVenta = this.tipoVenta;
                        }
                    }
                }
            }
        }
        public float TotalIva { get {
                // Every line must be an AltaFacturaDevolucionSae_Partida, or Cast throws
                // InvalidCastException. Like the sums below, this is taken on every read and
                // raises no notification.
                float a = this.Partidas.Cast<AltaFacturaDevolucionSae_Partida>().Sum(p => p.TotalIva);
                return a;
            } }
        public float TotalIeps { get {
                float a = this.Partidas.Cast<AltaFacturaDevolucionSae_Partida>().Sum(p => p.TotalIeps);
                return a;
            } }
        public float TotalDescuento { get {
                float a = this.Partidas.Cast<AltaFacturaDevolucionSae_Partida>().Sum(p => p.TotalDescuento);
                return a;
            } }
        public float Subtotal { get {
            float a = this.Partidas.Cast<AltaFacturaDevolucionSae_Partida>().Sum(p => p.TotalPartida);
                return a;
            } }
        public float Importe { get {
            // Example: Subtotal 200, TotalDescuento 0, TotalIeps 0 and TotalIva 32 give an Importe
            // of 232.
            float a = this.Subtotal - this.TotalDescuento + this.TotalIeps + this.TotalIva;
                return a;
            }            
        }
        public float ImporteCosto { get {
                // Sums quantity × Costo across the lines. Subtotal, by contrast, uses each line's
                // PrecioUnitario.
                float a = this.Partidas.Cast<AltaFacturaDevolucionSae_Partida>().Sum(p => p.TotalPartidaCosto);
                return a;
            } }
        public float TotalComision { get {
                // Sums through the interface without Cast, so any IDocumentoBaseFactura_Partida is
                // accepted here.
                float a = this.Partidas.Sum(p => p.Comision);
                return a;
            } }
        public float NuevoSaldoCliente { get { 
            // This is the customer balance after the return. For example, SALDO 1000 and Importe
            // 232 give 768. ClienteSae must be set, otherwise reading this throws
            // NullReferenceException.
            float a = this.ClienteSae.SALDO - this.Importe;
                return a;
            } }
        public string TipoFactura
        {
            get; set;
        }
        public VEND Vend
        {
            get; set;
        }
        public ClienteSae ClienteSae
        {
            get; set;
        }
        public Observacion Observacion { get; set; }
        public ObservableCollection<IDocumentoBaseFactura_Partida> Partidas { get; set; }
        #endregion        
    }    
}
