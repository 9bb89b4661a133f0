using System.ComponentModel;

namespace Model.Entities
{
    /// <summary>
    /// A transfer line whose quantity is split into CantidadCM, CantidadCB and CantidadFM. All
    /// derived totals use their sum, CantidadTotal.
    /// </summary>
    public class AltaTraspasoSae_PartidaReparticion : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private float cantidadCM;
        private float cantidadCB;
        private float cantidadFM;

        private string producto;
        private string descripcion;
        private string unidadMedida;
        private float costoPorUnidad;
        private int numeroAlmacen;
        private int numeroAlmacenApuntado;
        private float existencia;
        private float unidadEmpaque;
        string departamento;
        float precio;

        public AltaTraspasoSae_PartidaReparticion()
        {
            // This only repeats the default of 0. The line has no cost until CostoPorUnidad is
            // set.
            this.costoPorUnidad = 0;
        }

        public void notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Esta propiedad sirve solo para capturar el Id del registro en SAE
        /// </summary>
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// Representa la propiedad CVE_ART de SAE
        /// </summary>
        public string Producto
        {
            get
            {
                return this.producto;
            }
            set
            {
                if (value != this.producto)
                {
                    this.producto = value;
                    this.notify("Producto");
                }
            }
        }

        /// <summary>
        /// Es la descripción del artículo y la debemos obtener de SAE dependiendo el artículo seleccionado
        /// </summary>
        public string Descripcion
        {
            get
            {
                return this.descripcion;
            }
            set
            {
                if (value != this.descripcion)
                {
                    this.descripcion = value;
                    this.notify("Descripcion");
                }
            }
        }

        /// <summary>
        /// Es la unidad de medida que la obtenemos de SAE y se asigna cuando se elige el artículo. Ejemplo: PZA
        /// </summary>
        public string UnidadMedida
        {
            get
            {
                return this.unidadMedida;
            }
            set
            {
                if (value != this.unidadMedida)
                {
                    this.unidadMedida = value;
                    this.notify("UnidadMedida");
                }
            }
        }

        /// <summary>
        /// La propiedad de SAE es CVE_ALM
        /// </summary>
        public int NumeroAlmacen
        {
            get
            {
                return numeroAlmacen;
            }
            set
            {
                if (value != this.numeroAlmacen)
                {
                    this.numeroAlmacen = value;
                    this.notify("NumeroAlmacen");
                }
            }
        }

        /// <summary>
        /// La propiedad de SAE es Alm_Dest
        /// </summary>
        public int NumeroAlmacenApuntado
        {
            get
            {
                return numeroAlmacenApuntado;
            }
            set
            {
                if (value != this.numeroAlmacenApuntado)
                {
                    this.numeroAlmacenApuntado = value;
                    this.notify("NumeroAlmacenApuntado");
                }
            }
        }

        /// <summary>
        /// CantCM equivale al campo CANT de Sae
        /// </summary>
        public float CantidadCM
        {
            get
            {
                return cantidadCM;
            }
            set
            {
                // The equality test runs before the clamp. A value of zero or less stores 1 unless
                // the field is already 0, in which case it stays 0.
                if(value != this.cantidadCM)
                {
                    if(value <= 0)
                    {
                        value = 1;
                    }
                    this.cantidadCM = value;
                    this.notify("CantidadCM");
                    // Only TotalPartida is announced. CantidadTotal, TotalPrecio and Cajas raise
                    // nothing when a part changes.
                    this.notify("TotalPartida");
                }
            }
        }

        /// <summary>
        /// Equivale al campo CANT de SAE
        /// </summary>
        public float CantidadCB
        {
            get
            {
                return cantidadCB;
            }
            set
            {
                // CantidadCB follows the same rule as CantidadCM: once assigned it is never below
                // 1, and if never set it stays 0.
                if(value != this.cantidadCB)
                {
                    if(value <= 0)
                    {
                        value = 1;
                    }
                    this.cantidadCB = value;
                    this.notify("CantidadCB");
                    this.notify("TotalPartida");
                }
            }
        }

        /// <summary>
        /// Equivale al campo CANT de SAE
        /// </summary>
        public float CantidadFM
        {
            get
            {
                return cantidadFM;
            }
            set
            {
                // CantidadFM follows the same rule: once assigned it is never below 1, and if
                // never set it stays 0.
                if(value != this.cantidadFM)
                {
                    if(value <= 0)
                    {
                        value = 1;
                    }
                    this.cantidadFM = value;
                    this.notify("CantidadFM");
                    this.notify("TotalPartida");
                }
            }
        }

        public float CantidadTotal
        {
            get
            {
                // Example: CM 4, CB 2 and FM 6 give 12. Parts that were never set add 0.
                float result = cantidadCM + cantidadCB + this.CantidadFM;
                return result;
            }
        }

        /// <summary>
        /// Es la propiedad COSTO de Sae
        /// </summary>
        public float CostoPorUnidad
        {
            get
            {
                return costoPorUnidad;
            }
            set
            {
                if (value != this.costoPorUnidad)
                {
                    this.costoPorUnidad = value;
                    this.notify("CostoPorUnidad");
                    this.notify("TotalPartida");
                }
            }
        }

        /// <summary>
        /// Es la multiplicación de CantidadTotal * CostoPorUnidad
        /// </summary>
        public float TotalPartida
        {
            get
            {
                // Example: a CantidadTotal of 12 at a cost of 3.5 gives 42.
                float result = CantidadTotal * this.CostoPorUnidad;
                return result;
            }
        }

        /// <summary>
        /// Esta propiedad es necesaria ya que en B1 no se elimianan los registros, sino que se ponen en 0
        /// </summary>
        public float Existencia
        {
            get
            {
                return existencia;
            }
            set
            {
                if (value != this.existencia)
                {
                    existencia = value;
                    this.notify("Existencia");
                }
            }
        }

        /// <summary>
        /// Esta propiedad es en Sae UNI_EMP. Lo uso en vez de unidad de empaque Cajas porque en SAE no existe
        /// </summary>
        public float UnidadEmpaque
        {
            get
            {
                return unidadEmpaque;
            }
            set
            {
                if (value != this.unidadEmpaque)
                {
                    this.unidadEmpaque = value;
                    this.notify("UnidadEmpaque");
                }
            }
        }

        /// <summary>
        /// Esta propiedad es en SAE TotalUnidades
        /// </summary>
        public float Cajas
        {
            // The same rule as the single-quantity line, applied to CantidadTotal. Example:
            // 10 + 5 + 10 = 25 with a pack of 12 gives 3 boxes. A pack of 0 or 1 counts the whole
            // quantity as 1 box, or 0 before any quantity; UnidadEmpaque itself is left as it is.
            get
            {
                float result = 0;
                float empaque = unidadEmpaque;
                if (empaque == 0)
                {
                    empaque = 1;
                }
                if (empaque == 1)
                {
                    empaque = System.Math.Max(this.CantidadTotal, 1);
                }
                result = (float)System.Math.Ceiling(this.CantidadTotal / empaque);
                return result;
            }
        }

        /// <summary>
        /// Propiedad para observaciones
        /// </summary>
        public string Departamento
        {
            get
            {
                return departamento;
            }
            set
            {
                if (value != departamento)
                {
                    departamento = value;
                    notify("Departamento");
                }
            }
        }

        /// <summary>
        /// Esta propiedad debe ser la que traigamos de LISTA_PRE
        /// </summary>
        public float Precio
        {
            get
            {
                return precio;
            }
            set
            {
                if (value != precio)
                {
                    precio = value;
                    notify("Precio");
                }
            }
        }

        public float TotalPrecio
        {
            get
            {
                float result = 0;
                // Example: a Precio of 2 with a CantidadTotal of 12 gives 24.
                result = this.Precio * this.CantidadTotal;
                return result;
            }
        }

        public string TipoProducto
        {
            get;

            set;
        }

        public bool IsAssigned
        {
            set;
            get;
        }

        /// <summary>
        /// Se usa para repartir autoútil cuando ya existe un registro en existencias y lo localizamos en el sql server
        /// no lo podemos manipular en la DeliveryListPage cuando llenamos el datagrid porque no nos dejaría guardar porque
        /// ya existiría un producto en existencias registrado con ese mismo código, sin embargo, con esta propiedad nos 
        /// sirve para alterar a esos registros junto a su Id.
        /// </summary>
        public int IndexPartida
        {
            get;
            set;
        }

        public int IdProductoReparticion
        {
            set;
            get;
        }
    }
}
