/*
 * Models a bulletin of products, each with its own branch flags and date range, and the header
 * keeps those in step with its Productos collection. Setting FechaInicio or FechaFin on the header
 * copies that date to every product already in the collection. setNumeroDeSucursales either pushes
 * a branch list down to the products or, when given no list, rebuilds the header flags from them,
 * and then rewrites NumeroSucursales as a comma list. Only Folio, the two dates and
 * NumeroSucursales raise change events; the three header flags do not.
 */
using System;
using System.Collections.Generic;


using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;


namespace Model.Entities
{
    public class BoletinUnico : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Productos must exist before FechaInicio and FechaFin are set, because their setters loop
        /// over it; both setters fire here because the fields start at DateTime.MinValue.
        /// </summary>
        public BoletinUnico()
        {
            Productos = new ObservableCollection<BoletinUnico_Producto>();
            UUID = System.Guid.NewGuid().ToString();
            FechaElaboracion = DateTime.Now;
            FechaInicio = DateTime.Now;
            FechaFin = DateTime.Now;
        }

        private string folio ;
        private string numeroSucursales;
        private DateTime fechaFin;
        private DateTime fechaInicio;

        public void notify(string propName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Este método se usa para grabar en el codigo Xml el campo NumeroSucursales
        /// el cual se le asigna a BUP.NUM_SUCS
        /// </summary>
        /// <param name="numeroSucursales"></param>
        public void setNumeroDeSucursales(List<string> numeroSucursales)
        {
            // A non-empty list wins over the products: header flags come from membership of the
            // exact strings "16", "23" and "26", and every product's three flags are cleared and
            // then set to match, so entries such as "5" or " 16" have no effect.
            if(numeroSucursales != null && numeroSucursales.Count > 0)
            {
                this.AplicaSucursal16 = numeroSucursales.Contains("16");
                this.AplicaSucursal23 = numeroSucursales.Contains("23");
                this.AplicaSucursal26 = numeroSucursales.Contains("26");

                foreach (BoletinUnico_Producto productos in this.Productos)
                {
                    productos.AplicaSucursal16 = productos.AplicaSucursal23 = productos.AplicaSucursal26 = false;
                    if (numeroSucursales.Contains("16"))
                    {
                        productos.AplicaSucursal16 = true;
                    }
                    if (numeroSucursales.Contains("23"))
                    {
                        productos.AplicaSucursal23 = true;
                    }
                    if (numeroSucursales.Contains("26"))
                    {
                        productos.AplicaSucursal26 = true;
                    }
                }
            }
            else
            {
                // With a null or empty list, a header flag is true when at least one product has
                // it, and with no products all three become false.
                this.AplicaSucursal16 = this.Productos.Where(p => p.AplicaSucursal16).Any();
                this.AplicaSucursal23 = this.Productos.Where(p => p.AplicaSucursal23).Any();
                this.AplicaSucursal26 = this.Productos.Where(p => p.AplicaSucursal26).Any();
            }
            
            // Built in the fixed order 16, 23, 26 whatever the list order, then the trailing comma
            // is cut: a list of "26" and "16" gives "16,26", and no flags give an empty string.
            String result = this.AplicaSucursal16 ? "16," : "";
            result += this.AplicaSucursal23 ? "23," : "";
            result += this.AplicaSucursal26 ? "26," : "";
            // Writes the field directly, so the notify below is the only change event, and it
            // fires even when the text is unchanged.
            this.numeroSucursales = result.EndsWith(",") ? result.Substring(0, result.Count() - 1) : result;
            this.notify("NumeroSucursales");
        }

        public String UUID{ get; set; }

        public int Id{ get; set; }

        public String Folio{
            get
            {
                return folio;
            }
            set
            {
                if(value != folio)
                {
                    folio = value;
                    this.notify("Folio");
                }
            }
        }

        public DateTime FechaElaboracion{ get; set; }

        public DateTime FechaInicio
        {
            get
            {
                return this.fechaInicio;
            }
            set
            {
                if (value != this.fechaInicio)
                {
                    this.fechaInicio = value;
                    this.notify("FechaInicio");
                    // Only products present now are updated; a product added later keeps its own
                    // FechaInicio.
                    foreach (BoletinUnico_Producto producto in Productos)
                    {
                        producto.FechaInicio = this.fechaInicio;
                    }
                }
            }
        }

        public DateTime FechaFin
        {
            get
            {
                return fechaFin;
            }
            set
            {
                if (value != this.fechaFin)
                {
                    fechaFin = value;
                    this.notify("FechaFin");
                    foreach(BoletinUnico_Producto producto in Productos)
                    {
                        producto.FechaFin = fechaFin;
                    }
                }
            }
        }

        public Boolean AplicaSucursal16
        {
            get;
            set;
        }

        public Boolean AplicaSucursal23
        {
            get;
            set;
        }

        public Boolean AplicaSucursal26
        {
            get;
            set;
        }

        public String NumeroSucursales
        {
            get
            {
                return numeroSucursales;
            }
            set
            {
                if (value != this.numeroSucursales)
                {
                    this.numeroSucursales = value;
                    this.notify("NumeroSucursales");
                }
            }
        }

        public ObservableCollection<BoletinUnico_Producto> Productos
        {
            get;
            set;
        }
    }
}
