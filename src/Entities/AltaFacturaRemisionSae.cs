/*
 * Holds the header of a sales document that is being edited in a bound UI. The header carries
 * customer and seller data, folio, condition, warehouse, discount and commission settings, and a
 * collection of lines whose sums give the document totals. Header data comes from a customer and
 * seller record through setCliente and setVendedor; the copyFrom overloads call these first, then
 * copy folio, condition or order reference from another source. Any setter that changes its stored
 * value raises PropertyChanged through notify, so bound views refresh. Totals are never stored:
 * each getter sums Partidas again on every read, and expects every line to be an
 * AltaFacturaRemisionSae_Partida.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Model.Entities
{
    public class AltaFacturaRemisionSae : IDocumentoBaseFactura,INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public AltaFacturaRemisionSae()
        {
            // Strings start as empty rather than null, so bound text fields and the != change
            // checks start from a defined value; Fecha and Entrega both take the current local
            // time.
            this.Folio = "";
            this.ClaveCliente = "";
            this.Rfc = "";
            this.Condicion = "";
            this.NombreCliente = "";
            this.Fecha = DateTime.Now;
            this.Entrega = DateTime.Now;
            // Descuento = 0 and TipoVenta = null equal the field defaults, so both setters return
            // without doing anything. This matters because Partidas is only created on the last
            // line, and a Descuento setter that ran its loop here would iterate a null collection.
            this.Descuento = 0;
            // The warehouse starts at 1 here, whereas AltaFacturaSae leaves its NumeroAlmacen at
            // 0.
            this.NumeroAlmacen = 1;
            this.Observacion = new Observacion();
            this.TipoVenta = null;
            this.SuPedido = "";
            // Lines added to this collection later do not pick up the header's Descuento, Comision
            // or TipoVenta; those reach the lines only when the header value itself changes.
            Partidas = new ObservableCollection<IDocumentoBaseFactura_Partida>();
        }

        /// <summary>
        /// Takes customer, seller and Condicion from an AltaFacturaSae; Folio, SuPedido and the
        /// lines stay as they are. The source's ClienteSae must be set, because setCliente reads
        /// its fields with no null check.
        /// </summary>
        public void copyFrom(AltaFacturaSae altaFacturaSae)
        {
            setCliente(altaFacturaSae.ClienteSae);
            setVendedor(altaFacturaSae.Vend);
            this.Condicion = altaFacturaSae.Condicion;
        }

        /// <summary>
        /// Loads the header from a stored FACTR record plus its customer and seller; cliente must
        /// not be null, vendedor may be. No lines are loaded here; the line class offers
        /// FromPartidaFactR for PAR_FACTR rows.
        /// </summary>
        public void copyFrom(FACTR factR, ClienteSae cliente, VEND vendedor)
        {
            setCliente(cliente);
            setVendedor(vendedor);
            this.Folio = factR.CVE_DOC;
            this.Condicion = factR.CONDICION;
            this.SuPedido = factR.CVE_PEDI;
        }

        /// <summary>
        /// Keeps the ClienteSae reference, which NuevoSaldoCliente later reads for the current
        /// balance, and copies its identity and address fields into the notifying properties, each
        /// raising PropertyChanged only if its value differs.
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
        /// Tolerates a null seller: Vend becomes null and both name and key become empty strings.
        /// NombreVendedor has a private setter, so this is the only way to change it, while
        /// ClaveVendedor can also be set directly and then no longer match Vend.
        /// </summary>
        public void setVendedor(VEND vend)
        {
            this.Vend = vend;
            this.NombreVendedor = vend?.NOMBRE ?? "";
            this.ClaveVendedor = vend?.CVE_VEND ?? "";
        }

        /// <summary>
        /// Every notifying setter goes through here; with no subscriber the event field is null and
        /// nothing is raised.
        /// </summary>
        public void notify(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Backing fields for the notifying properties below; Fecha, Entrega, Vend, ClienteSae,
        /// Observacion and Partidas are auto-properties and raise no change events.
        /// </summary>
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
        private TipoVenta tipoVenta;
        private float comision;
        private float descuento;
        private string suPedido;
        private int numeroAlmacen;

        public string Folio
        {
            get { return folio; }
            set
            {
                // Every notifying setter follows this pattern: strings compare by value, so
                // assigning an equal string raises no event.
                if(value!= folio)
                {
                    folio = value;
                    notify("Folio");
                }
            }
        }

        public string ClaveCliente
        {
            get { return claveCliente; }
            set
            {
                if (value!= claveCliente)
                {
                    claveCliente = value;
                    notify("ClaveCliente");
                }
            }
        }

        public string Rfc
        {
            get { return rfc; }
            set
            {
                if (value!= rfc)
                {
                    rfc = value;
                    notify("Rfc");
                }
            }
        }

        public string Calle
        {
            get { return calle; }
            set
            {
                if (value!= calle)
                {
                    calle = value;
                    notify("Calle");
                }
            }
        }
     
        public string Colonia
        {
            get { return colonia; }
            set
            {
                if(value!= colonia)
                {
                    colonia = value;
                    notify("Colonia");
                }
            }
        }

        public string CodigoPostal
        {
            get { return codigoPostal; }
            set
            {
                if (value != codigoPostal) 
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
                if (value!= condicion)
                {
                    condicion = value;
                    notify("Condicion");
                }
            }
        }

        public string Poblacion
        {
            get { return poblacion;}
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
                if (value!= nombreCliente)
                {
                    nombreCliente = value;
                    notify("NombreCliente");
                }
            }
        }

        public DateTime Fecha { get; set; }

        public string NumeroExterior
        {
            get { return numeroExterior; }
            set 
            {
                if (value != numeroExterior)
                {
                    numeroExterior = value;
                    notify("NumeroExterior");
                }
            }
        }

        public string NumeroInterior
        {
            get { return numeroInterior; }
            set
            {
                if(value!= numeroInterior)
                {
                    numeroInterior = value;
                    notify("NumeroInterior");
                }
            }
        }

        public string Pais
        {
            get { return pais; }
            set
            {
                if(value != pais)
                {
                    pais = value;
                    notify("Pais");
                }
            }
        }

        public DateTime Entrega { get; set; }

        public int NumeroAlmacen
        { 
            get { return numeroAlmacen; }
            set
            {
                if(value!= numeroAlmacen)
                {
                    numeroAlmacen = value;
                    notify("NumeroAlmacen");
                }
            }
        }

        public string SuPedido
        {
            get { return suPedido; }
            set
            {
                if(value!= suPedido)
                {
                    suPedido = value;
                    notify("SuPedido");
                }
            }
        }

        public int Esquema
        {
            get
            {
                return esquema;
            }

            set
            {
                // The check reads through the getter, which returns the same field, so it behaves
                // like the other setters.
                if (value != this.Esquema)
                {
                    this.esquema = value;
                    notify("Esquema");
                }
            }
        }

        public float Descuento
        {
            get { return descuento; }
            set
            {
                // On change, every line's Descuento is overwritten, discarding any per-line
                // discount set before. Partidas must not be null here, as there is no null check,
                // unlike the TipoVenta setter.
                if(value!= descuento)
                {
                    descuento = value;
                    notify("Descuento");
                    foreach(IDocumentoBaseFactura_Partida p in Partidas)
                    {
                        p.Descuento = descuento;
                    }
                }
            }
        }

        public string NombreVendedor
        {
            get { return nombreVendedor; }
            private set
            {
                if(value!= nombreVendedor)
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
                if(value!= claveVendedor)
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
                // Same propagation as Descuento: the new header commission replaces each line's
                // Comision, which each line's TotalComision uses as a percentage.
                if(value!= comision)
                {
                    comision = value;
                    notify("Comision");
                    foreach (IDocumentoBaseFactura_Partida p in Partidas)
                    {
                        p.Comision = comision;
                    }
                }
            }
        }

        public TipoVenta TipoVenta
        {
            get { return tipoVenta; }
            set
            {
                if(value!= tipoVenta)
                {
                    tipoVenta = value;
                    notify("TipoVenta");
                    // Guards against a null Partidas before copying the sale type into every line.
                    if (Partidas != null)
                    {
                        foreach (IDocumentoBaseFactura_Partida p in Partidas)
                        {
                            p.TipoVenta = tipoVenta;
                        }
                    }
                }
            }
        }

        public float TotalIva {
            get 
            {
                // Cast throws InvalidCastException if any line is not an
                // AltaFacturaRemisionSae_Partida; an empty collection sums to 0.
                float iva = Partidas.Cast<AltaFacturaRemisionSae_Partida>().Sum(p => p.TotalIva);
                return iva;
            }
        }

        public float TotalIeps {
            get
            {
                // Here as turns a line of another type into null, so such a line fails with
                // NullReferenceException inside Sum rather than with the cast error TotalIva
                // gives.
                List<AltaFacturaRemisionSae_Partida> partidas = Partidas.Select(p => p as AltaFacturaRemisionSae_Partida).ToList();
                float ieps = partidas.Sum(p => p.TotalIeps);
                return ieps;
            }
        }

        public float TotalDescuento {
            get
            {
                List<AltaFacturaRemisionSae_Partida> partidas = Partidas.Select(p => p as AltaFacturaRemisionSae_Partida).ToList();
                // Sums each line's stored TotalDescuento, which the line does not derive from its
                // Descuento.
                float descuento = partidas.Sum(p => p.TotalDescuento);
                return descuento;
            }
        }

        public float Subtotal {
            get
            {
                List<AltaFacturaRemisionSae_Partida> partidas = Partidas.Select(p => p as AltaFacturaRemisionSae_Partida).ToList();
                // Sum of each line's quantity times unit price, before discount and taxes.
                float total = partidas.Sum(p => p.TotalPartida);
                return total;
            }
        }

        public float Importe {
            get
            {
                // Each of the four totals walks Partidas again. Example: Subtotal 100,
                // TotalDescuento 10, TotalIeps 0 and TotalIva 14.4 give 100 - 10 + 0 + 14.4 =
                // 104.4.
                float importe = Subtotal - TotalDescuento + TotalIeps + TotalIva;
                return importe;
            }
        }

        public float ImporteCosto {
            get 
            {
                List<AltaFacturaRemisionSae_Partida> partidas = Partidas.Select(p => p as AltaFacturaRemisionSae_Partida).ToList();
                // Cost-side total, quantity times Costo per line; it is not part of Importe.
                float total = partidas.Sum(p => p.TotalPartidaCosto);
                return total;
            }
        }

        public float TotalComision {
            get
            {
                // Sums each line's TotalPartida times its Comision percentage.
                float comision = Partidas.Cast<AltaFacturaRemisionSae_Partida>().Sum(p => p.TotalComision);
                return comision;
            }
        }

        public float NuevoSaldoCliente {
            get
            {
                // Needs ClienteSae to be set through setCliente or a copyFrom; without a customer
                // this read throws. Example: SALDO 500 and Importe 104.4 give 604.4.
                float saldo = this.ClienteSae.SALDO + Importe;
                return saldo;
            }
        }

        public VEND Vend { get; set; }

        public ClienteSae ClienteSae { get; set; }

        public Observacion Observacion { get; set; }

        /// <summary>
        /// Replacing the collection through this setter raises no PropertyChanged and does not
        /// reapply Descuento, Comision or TipoVenta to the new lines.
        /// </summary>
        public ObservableCollection<IDocumentoBaseFactura_Partida> Partidas { get; set; }
    }
}
