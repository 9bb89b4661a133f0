using System;
using System.ComponentModel;


namespace Model.Entities
{
    /// <summary>
    /// One product inside a bulletin, with its prices, branch flags and dates. BoletinUnico usually
    /// pushes the dates.
    /// </summary>
    public class BoletinUnico_Producto: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public BoletinUnico_Producto()
        {
            // These two start as empty strings, so they never read as null unless null is assigned
            // later.
            anunciarComo = "";
            observaciones = "";
        }

        private bool aplicaSucursal16;
        private bool aplicaSucursal23;
        private bool aplicaSucursal26;
        private string cve_art;
        private string descr;
        private DateTime fechaInicio;
        private DateTime fechaFin;
        private float precioNormal;
        private float preciaso;
        private string anunciarComo;
        private string observaciones;

        public void notify(String propName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public int Id
        {
            get;
            set;
        }

        public DateTime FechaInicio
        {
            get
            {
                return fechaInicio;
            }
            set
            {
                if(value != this.fechaInicio)
                {
                    fechaInicio = value;
                    this.notify("FechaInicio");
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
                if (this.fechaFin != value)
                {
                    fechaFin = value;
                    notify("FechaFin");
                }
            }
        }

        /// <summary>
        /// Corresponde al campo AX en la tabla Boletin_Producto
        /// </summary>
        public Boolean AplicaSucursal16
        {
            get
            {
                return this.aplicaSucursal16;
            }
            set
            {
                if (value != this.aplicaSucursal16)
                {
                    this.aplicaSucursal16 = value;
                    this.notify("AplicaSucursal16");
                }
            }
        }

        /// <summary>
        /// Corresponde al campo DL en la tabla Boletin_Producto
        /// </summary>
        public Boolean AplicaSucursal23
        {
            get
            {
                return this.aplicaSucursal23;
            }
            set
            {
                if (value != this.aplicaSucursal23)
                {
                    this.aplicaSucursal23 = value;
                    this.notify("AplicaSucursal23");
                }
            }
        }

        /// <summary>
        /// Corresponde al campo NR en la tabla Boletin_Producto
        /// </summary>
        public Boolean AplicaSucursal26
        {
            get
            {
                return this.aplicaSucursal26;
            }
            set
            {
                if (value != this.aplicaSucursal26)
                {
                    this.aplicaSucursal26 = value;
                    this.notify("AplicaSucursal26");
                }
            }
        }

        public String CVE_ART
        {
            get
            {
                return cve_art;
            }
            set
            {
                if(value != cve_art)
                {
                    cve_art = value;
                    this.notify("CVE_ART");
                }
            }
        }

        public String DESCR
        {
            get
            {
                return descr;
            }
            set
            {
                if(value != descr)
                {
                    descr = value;
                    this.notify("DESCR");
                }
            }
        }

        /// <summary>
        /// Este campo pertenece a la tabla Boletin_Producto y corresponde al campo PRE_GRAL en ese modelo
        /// </summary>
        public float PrecioNormal
        {
            get
            {
                return precioNormal;
            }
            set
            {
                // The float comparison is exact. A value that differs only by rounding still
                // counts as a change.
                if(value != precioNormal)
                {
                    precioNormal = value;
                    this.notify("PrecioNormal");
                }
            }
        }

        /// <summary>
        /// Este campo pertenece a la tabla Boletin_Producto y corresponde al campo PRE_OFER en ese modelo
        /// </summary>
        public float Preciaso
        {
            get
            {
                return preciaso;
            }
            set
            {
                if(value != this.preciaso)
                {
                    this.preciaso = value;
                    this.notify("Preciaso");
                }
            }
        }

        public string AnunciarComo
        {
            get
            {
                return this.anunciarComo;
            }
            set
            {
                if(value != this.anunciarComo)
                {
                    this.anunciarComo = value;
                    this.notify("AnunciarComo");
                }
            }
        }

        public string Observaciones
        {
            get
            {
                return this.observaciones;
            }
            set
            {
                if(value != this.observaciones)
                {
                    this.observaciones = value;
                    this.notify("Observaciones");
                }
            }
        }

        /// <summary>
        /// Este campo en el modelo equivale en Boletin_Producto en el campo REN_BOL pero es importante
        /// que el nombre de el campo sea BoletinId en C# para que Firebird se lo reconozca al nombre REN_BOL
        /// es decir, cuando C# haga las búsquedas de Boletin_Producto en el xml el campo BoletinId sea equivalente a REN_BOL
        /// y gracias a >5/@NOMBRE="BoletinId" -> NOMBRE="REN_BOL" hacemos esa equivalencia.
        /// </summary>
        public int BoletinId
        {
            set;

            get;
        }
        /// <summary>
        /// Se usa para repartir autoútil
        /// </summary>
        public bool IsAssigned
        {
            set;
            get;
        }

        /// <summary>
        /// This is computed on every read and raises no event when a flag changes.
        /// </summary>
        public string Sucursales
        {
            get
            {
                string result = "";
                // When all three branches apply, the result is "Todas". Otherwise one label is
                // added per branch in a fixed order. Example: 16 and 26 give "Mendoza-Mercado",
                // and none gives "".
                if (AplicaSucursal16 && aplicaSucursal23 && AplicaSucursal26)
                    result = "Todas";
                else
                {
                    if (AplicaSucursal16)
                    {
                        result += "Mendoza-";
                    }
                    if (AplicaSucursal23)
                    {
                        result += "Cordoba-";
                    }
                    if (AplicaSucursal26)
                    {
                        result += "Mercado-";
                    }
                }
                // This removes the trailing dash left after the last label.
                if (result.EndsWith("-"))
                    result = result.Substring(0, result.Length - 1);

                return result;
            }
        }
    }

}
