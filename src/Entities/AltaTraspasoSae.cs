using System;
using System.ComponentModel;
using System.Linq;

namespace Model.Entities
{
    /// <summary>
    /// Header of a warehouse transfer document with its lines in Partidas. Setters raise
    /// PropertyChanged only when the value really changes. Importe and TotalDeCajas are recomputed
    /// from the lines on every read.
    /// </summary>
    public class AltaTraspasoSae : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// HasEstatus* compares Estatus against these exact strings with string.Equals, so the
        /// match is case-sensitive and ordinal.
        /// </summary>
        public static string E_SUCCESS = "Recibido";
        public static string E_PENDING = "Transito";
        public static string E_CANCEL = "Cancelado";
        public static string E_PROCESS = "En Proceso";

        private int numero;
        private string descripcion;
        private string tipo;
        private string folioDocumento;
        private DateTime fecha;
        private int numeroAlmacen;
        private string sucursal;
        private int numeroAlmacenDestino;
        private int idRecepcion;
        private DateTime fechaProcesado;
        private string observaciones;
        

        public AltaTraspasoSae()
        {
            // Partidas is created before anything else, so Importe and TotalDeCajas can sum
            // without a null check. Assigning null through the public setter makes both throw.
            Partidas = new System.Collections.ObjectModel.ObservableCollection<AltaTraspasoSae_Partida>();
            // Fecha starts at today's midnight. FechaProcesado keeps DateTime.MinValue and
            // FechaCancelado stays null until they are set.
            this.Fecha = DateTime.Today;
            // Every new instance gets a new UUID. Two objects built for the same record differ
            // until one UUID is overwritten.
            this.UUID = System.Guid.NewGuid().ToString();
        }

        public void notify(string propName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public Boolean HasEstatusCancel()
        {
            System.Console.WriteLine(this.Estatus);
            // The value is written to the console before the comparison. A null Estatus throws
            // NullReferenceException here, and the same happens in the two methods below.
            return this.Estatus.Equals(AltaTraspasoSae.E_CANCEL);
        }

        public Boolean HasEstatusSuccess()
        {
            System.Console.WriteLine(this.Estatus);
            return this.Estatus.Equals(AltaTraspasoSae.E_SUCCESS);
        }

        public Boolean HasEstatusPending()
        {
            System.Console.WriteLine(this.Estatus);
            return this.Estatus.Equals(AltaTraspasoSae.E_PENDING);
        }
        
        /// <summary>
        /// Identificador único para el registro
        /// </summary>
        public String UUID { get; set; }

        /// <summary>
        /// Es el Id del registro en la tabla SAE
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Corresponde a la propiedad Numero en Sae
        /// </summary>
        public int Numero
        {
            get
            {
                return this.numero;
            }
            set
            {
                if (value != this.numero)
                {
                    this.numero = value;
                    this.notify("Numero");
                }
            }
        }

        public String Descripcion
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
        /// Identifica si es Entrada o Salida
        /// </summary>
        public string Tipo
        {
            get
            {
                return this.tipo;
            }
            set
            {
                if(value != this.tipo)
                {
                    this.tipo = value;
                    this.notify("Tipo");
                }
            }
        }

        public string FolioDocumento
        {
            get
            {
                return this.folioDocumento;
            }

            set
            {
                if(value != this.folioDocumento)
                {
                    this.folioDocumento = value;
                    this.notify("FolioDocumento");
                }
            }
        }

        public DateTime Fecha
        {
            get
            {
                return this.fecha;
            }
            set
            {
                if(value != this.fecha)
                {
                    this.fecha = value;
                    this.notify("Fecha");
                }
            }
        }

        /// <summary>
        /// Corresponde a la propiedad NumRegs de SAE
        /// </summary>
        public int NumeroAlmacen
        {
            get
            {
                return this.numeroAlmacen;
            }
            set
            {
                if(value != this.numeroAlmacen)
                {
                    this.numeroAlmacen = value;
                    this.notify("Almacen");
                }
            }
        }

        /// <summary>
        /// Corresponde a la propiedad RFCDomicilio de SAE
        /// </summary>
        public string Sucursal
        {
            get
            {
                return this.sucursal;
            }
            set
            {
                if(value != this.sucursal)
                {
                    this.sucursal = value;
                    this.notify("Sucursal");
                }
            }
        }

        /// <summary>
        /// Corresponde a la propiedad ContIndiv de SAE. Este valor se actualiza cuando se hace una entrada o salida
        /// por traspaso y el tipo de producto (Normal, Reparticion o Batch).
        /// </summary>
        public int NumeroAlmacenDestino
        {
            get
            {
                return this.numeroAlmacenDestino;
            }
            set
            {
                if(value != this.numeroAlmacenDestino)
                {
                    this.numeroAlmacenDestino = value;
                    this.notify("NumeroAlmacenDestino");
                }
            }
        }

        public DateTime FechaProcesado
        {
            get
            {
                return this.fechaProcesado;
            }
            set
            {
                if(value != this.fechaProcesado)
                {
                    this.fechaProcesado = value;
                    this.notify("FechaProcesado");
                }
            }
        }

        /// <summary>
        /// Es el importe que se muestra tanto en el DataGrid (ListadoPage) de la página AltasTraspasosSae 
        /// </summary>
        public float Importe
        {
            get
            {
                float result = 0;
                // The sum is taken on each read and raises no change event of its own. An empty
                // Partidas gives 0. Example: lines of 3 × 10 and 2 × 5.5 give 41.
                result = Partidas.Sum(p => p.TotalPartida);
                return result;
            }
        }

        /// <summary>
        /// TotalDocumento es en Sae que debe de ser igual a TotalUnidades. Le asigno el total de unidades porque es para facturación
        /// y este campo además nos sirve solo a nosotros para consultas rápidas
        /// </summary>
        public float TotalDocumento
        {
            // This is not derived from the lines. It stays 0 until some caller assigns it.
            get;
            set;
        }

        /// <summary>
        /// Corresponde a TotalUnidades en Sae. 
        /// </summary>
        public float TotalDeCajas
        {
            get
            {
                float result = 0;
                result = Partidas.Sum(p => p.Cajas);
                return result;
            }
        }

        /// <summary>
        /// Corresponde al campo Docto_Origen de SAE
        /// </summary>
        public int IdRecepcion
        {
            get
            {
                return this.idRecepcion;
            }
            set
            {
                if(value != this.idRecepcion)
                {
                    this.idRecepcion = value;
                    this.notify("IdRecepcion");
                }
            }
        }

        /// <summary>
        /// Corresponde a la propiedad DestinoRFC de SAE. Aquí se pone el tipo de documento que se procesó SAE:
        /// TS -> Entrada
        /// TE -> Salida
        /// </summary>
        public string TipoDocumento
        {
            get;
            set;
        }

        /// <summary>
        /// Me indica si el alta/salida se realizó de manera exitosa en SAE
        /// </summary>
        public bool ProcesadoConExito
        {
            get;
            set;
        }

        /// <summary>
        /// Corresponde al campo Estado de SAE
        /// </summary>
        public Boolean Cancel
        {
            // Cancel, Estatus and FechaCancelado are independent auto-properties. Nothing in this
            // class keeps them consistent.
            get;
            set;
        }

        /// <summary>
        /// Corresponde al campo Vendedor de SAE
        /// </summary>
        public String Estatus
        {
            // Estatus starts null and raises no change event.
            get;
            set;
        }

        /// <summary>
        /// Corresponde al campo GastosDestino en SAE
        /// </summary>
        public String Observaciones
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
        /// Corresponde al campo FechaUltimaAplicacion en SAE
        /// </summary>
        public DateTime? FechaCancelado { get; set; }

        /// <summary>
        /// como en SAE es equivalente a MovimientosArt
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<AltaTraspasoSae_Partida> Partidas { get; set; }
    }
}
