/*
 * Holds the header of a sales document that is being edited in a bound UI: customer, seller,
 * folio, condition, discount settings, and a collection of lines from which every total is summed
 * on each read. The copyFrom overloads fill it from a stored FACTF record, from an
 * AltaFacturaRemisionSae or from an AltaCotizacionSae, each going first through setCliente and
 * setVendedor. As in AltaFacturaRemisionSae, changing Descuento, Comision or TipoVenta pushes the
 * new value into every line, and changed values raise PropertyChanged through notify. Its totals
 * cast each line to AltaFacturaSae_Partida. A second balance figure subtracts Importe from the
 * customer balance instead of adding it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Model.Entities
{
    public class AltaFacturaSae : IDocumentoBaseFactura,INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        
        public AltaFacturaSae()
        {
            // NumeroAlmacen is not set and stays 0, unlike in AltaFacturaRemisionSae. Descuento =
            // 0 and TipoVenta = null equal the field defaults, so their setters do nothing while
            // Partidas is still null until the last line.
            this.Folio = "";
            this.ClaveCliente = "";
            this.Rfc = "";
            this.NombreCliente = "";
            this.Fecha = DateTime.Now;
            this.Entrega = DateTime.Now;
            this.Descuento = 0;
            this.Observacion = new Observacion();
            this.TipoVenta = null;
            this.SuPedido = "";
            this.Condicion = "";            
            Partidas = new ObservableCollection<IDocumentoBaseFactura_Partida>();
        }

        public void copyFrom(FACTF factF, ClienteSae cliente, VEND vendedor)
        {
            // cliente must not be null, since setCliente reads its fields directly; vendedor may
            // be null. No lines are copied.
            setCliente(cliente);
            setVendedor(vendedor);
            this.Folio = factF.CVE_DOC;
            this.Condicion = factF.CONDICION;
            this.SuPedido = factF.CVE_PEDI;
        }

        public void copyFrom(AltaFacturaRemisionSae altaRemisionSae)
        {
            // Carries SuPedido across as well, which the opposite copy in AltaFacturaRemisionSae
            // does not; Folio and lines stay unchanged.
            setCliente(altaRemisionSae.ClienteSae);
            setVendedor(altaRemisionSae.Vend);
            this.Condicion = altaRemisionSae.Condicion;
            this.SuPedido = altaRemisionSae.SuPedido;
        }

        public void copyFrom(AltaCotizacionSae altaCotizacionSae)
        {
            // Copies the same header fields as the other document copy;
            // altaCotizacionSae.ClienteSae must be set.
            this.setCliente(altaCotizacionSae.ClienteSae);
            this.setVendedor(altaCotizacionSae.Vend);
            this.Condicion = altaCotizacionSae.Condicion;
            this.SuPedido = altaCotizacionSae.SuPedido;
        }

        public void setCliente(ClienteSae cliente)
        {
            // Stores the ClienteSae that both balance properties read, then copies its fields into
            // the notifying properties.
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
            // A null seller gives empty name and key; NombreVendedor can only change here because
            // its setter is private.
            this.Vend = vend;
            this.NombreVendedor = vend?.NOMBRE ?? "";
            this.ClaveVendedor = vend?.CVE_VEND ?? "";
        }

        public void notify(string propName)
        {
            // With no subscriber the event is null and nothing is raised.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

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
                // Strings compare by value, so assigning an equal value raises no event; every
                // notifying setter follows this pattern.
                if(value!= folio)
                {
                    folio = value;
                    notify("Folio");
                }
            }
        }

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
                if (value != esquema)
                {
                    esquema = value;
                    notify("Esquema");
                }
            }
        }

        public float Descuento
        {
            get { return descuento; }
            set
            {
                // On change, every line's Descuento is overwritten; Partidas must exist, as there
                // is no null check here.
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
                // Replaces each line's Comision percentage; lines added afterwards keep their own
                // value.
                if (value != comision)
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
                    // Checks Partidas for null before copying the sale type into each line.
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

        public string TipoFactura { get; set; }

        public VEND Vend { get; set; }

        public ClienteSae ClienteSae { get; set; }

        public float TotalIva {
            get
            {
                // Cast throws InvalidCastException if any line is of another type, such as an
                // AltaFacturaRemisionSae_Partida; empty Partidas gives 0.
                float iva = Partidas.Cast<AltaFacturaSae_Partida>().Sum(p => p.TotalIva);
                return iva;
            }
        }

        public float TotalIeps {
            get
            {
                float ieps = Partidas.Cast<AltaFacturaSae_Partida>().Sum(p => p.TotalIeps);
                return ieps;
            }
        }

        public float TotalDescuento {
            get
            {
                // Sums each line's TotalDescuento as the line reports it.
                float descuento = Partidas.Cast<AltaFacturaSae_Partida>().Sum(p => p.TotalDescuento);
                return descuento;
            }
        }

        public float Subtotal {
            get
            {
                // Sum of each line's TotalPartida, before discount and taxes.
                float total = Partidas.Cast<AltaFacturaSae_Partida>().Sum(p => p.TotalPartida);
                return total;
            }
        }

        public float Importe {
            get
            {
                // Reads four totals, each a separate pass over Partidas. Example: Subtotal 200,
                // TotalDescuento 20, TotalIeps 0 and TotalIva 28.8 give 208.8.
                float importe = Subtotal - TotalDescuento + TotalIeps + TotalIva;
                return importe;
            }
        }

        public float TotalComision
        {
            get
            {
                // Each line's TotalComision, summed.
                float comision = Partidas.Cast<AltaFacturaSae_Partida>().Sum(p => p.TotalComision);
                return comision;
            }
        }

        public float NuevoSaldoCliente {
            get
            {
                // Requires ClienteSae to be set. Example: SALDO 500 and Importe 208.8 give 708.8.
                float saldo = this.ClienteSae.SALDO + Importe;
                return saldo;
            }
        }

        public float NuevoSaldoClienteCancel
        {
            get
            {
                // Mirror of NuevoSaldoCliente that subtracts Importe: SALDO 500 and Importe 208.8
                // give 291.2; it also needs ClienteSae set.
                float saldo = this.ClienteSae.SALDO - Importe;
                return saldo;
            }
        }

        public Observacion Observacion { get; set; }

        /// <summary>
        /// Assigning a new collection raises no event and does not reapply the header's Descuento,
        /// Comision or TipoVenta to its lines.
        /// </summary>
        public ObservableCollection<IDocumentoBaseFactura_Partida> Partidas { get; set; }
    }
}
