using System.ComponentModel;

namespace Model.Entities
{
    /// <summary>
    /// One line of a transfer. TotalPartida, Cajas and TotalPrecio are derived from Cantidad,
    /// CostoPorUnidad, UnidadEmpaque and Precio.
    /// </summary>
    public class AltaTraspasoSae_Partida : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private float cantidad;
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

        public AltaTraspasoSae_Partida()
        {
            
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
                if(value != this.producto)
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
                if(value != this.descripcion)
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
                if(value != this.unidadMedida)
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
                if(value != this.numeroAlmacen)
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
                if(value != this.numeroAlmacenApuntado)
                {
                    this.numeroAlmacenApuntado = value;
                    this.notify("NumeroAlmacenApuntado");
                }
            }
        }

        /// <summary>
        /// Esta propiedad equivale al campo CANT de Sae
        /// </summary>
        public float Cantidad
        {
            get
            {
                return cantidad;
            }
            set
            {
                // The equality test runs before the clamp. Setting 0 when the value is already 0
                // leaves it at 0. Setting 0 from any other value stores 1 and still notifies.
                if(value != this.cantidad)
                {
                    // A quantity of zero or less becomes 1 once it is assigned. A line that is
                    // never assigned keeps 0.
                    if(value <= 0)
                    {
                        value = 1;
                    }
                    this.cantidad = value;
                    this.notify("Cantidad");
                    // TotalPartida, TotalPrecio and Cajas depend on Cantidad, so they are announced
                    // here.
                    this.notify("TotalPartida");
                    this.notify("Cajas");
                    this.notify("TotalPrecio");
                }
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
                if(value != this.costoPorUnidad)
                {
                    this.costoPorUnidad = value;
                    this.notify("CostoPorUnidad");
                    // CostoPorUnidad feeds TotalPartida, so bound totals are refreshed together
                    // with it.
                    this.notify("TotalPartida");
                }
            }
        }

        /// <summary>
        /// Es la multiplicación de Cantidad * CostoPorUnidad
        /// </summary>
        public float TotalPartida
        {
            get
            {
                // Example: 3 × 12.5 = 37.5. The float product can carry rounding in the last
                // digits.
                float result = this.Cantidad * this.CostoPorUnidad;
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
                if(value != this.unidadEmpaque)
                {
                    this.unidadEmpaque = value;
                    this.notify("UnidadEmpaque");
                }
            }
        }

        /// <summary>
        /// Esta propiedad es en SAE TotalUnidades
        /// </summary>
        public float Cajas{
            // A pack size of 0 or 1 counts the whole quantity as 1 box, or 0 boxes while the
            // quantity is 0; the unidadEmpaque field is left as it is. Example: a quantity of 25
            // with a pack of 12 gives ceil(2.08) = 3, and with a pack of 0 or 1 gives 1.
            get
            {
                float result = 0;
                float empaque = unidadEmpaque;
                if(empaque == 0)
                {
                    empaque = 1;
                }
                if(empaque == 1)
                {
                    empaque = System.Math.Max(this.cantidad, 1);
                }
                result = (float)System.Math.Ceiling(this.cantidad / empaque);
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
                if(value != departamento)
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
                if(value != precio)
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
                // Example: a Precio of 8 with a Cantidad of 3 gives 24. No change event is raised
                // for it when Precio changes.
                result = this.Precio * Cantidad;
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
