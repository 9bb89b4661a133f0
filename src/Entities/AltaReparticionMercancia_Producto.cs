/*
 * Models one product in a merchandise distribution. It holds separate quantities for CM, CB and
 * FM, their values in boxes, a combined total, and the last unit cost with its per-box value.
 * Setters raise PropertyChanged through notify when their value changes. UnidadEmpaque and
 * UltimoCostoPorUnidad also announce UltimoCostoPorCaja, which multiplies the two. getFrom builds
 * a line from a PreOrdenSylania item, taking its three suggested purchase quantities.
 */
using System.ComponentModel;

namespace Model.Entities
{
    public class AltaReparticionMercancia_Producto : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public AltaReparticionMercancia_Producto() {
        }
        #region <Attributes>
        private float cantidadCM;
        private float cantidadCB;
        private float cantidadFM;
        private string producto;
        private string descripcion;
        private string unidadMedida;
        private string lineaProducto;
        private string proveedor1;
        private string proveedor2;
        private float ultimoCostoPorUnidad;
        private float existencia;
        private float unidadEmpaque;
        #endregion
        #region <Functions>
        public void notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        /// <summary>
        /// Quantities go through the setters, so a suggestion of 0 or less becomes 1. Only
        /// Proveedor1 is copied; Proveedor2, LineaProducto, UnidadMedida and Existencia keep their
        /// defaults.
        /// </summary>
        public static AltaReparticionMercancia_Producto getFrom(PreOrdenSylania item)
        {
            AltaReparticionMercancia_Producto model = new AltaReparticionMercancia_Producto();
            model.IsAssigned = true;
            model.Producto = item.Producto;
            model.Descripcion = item.Descripcion;
            model.CantidadCM = item.CompraSugeridaCM;
            model.CantidadCB = item.CompraSugeridaCB;
            model.CantidadFM = item.CompraSugeridaFM;
            model.UnidadEmpaque = item.UnidadEmpaque;
            model.UltimoCostoPorUnidad = item.PrecioSeleccionado;
            model.Proveedor1 = item.Proveedor1;
            return model;
        }

        #endregion
        #region <properties>
        public int Id { get; set; }
        public string Producto
        {
            get
            {
                return producto;
            }

            set
            {
                if (value != producto)
                {
                    producto = value;
                    notify(nameof(Producto));
                }
            }
        }
        public string Descripcion
        {
            get
            {
                return descripcion;
            }

            set
            {
                if (value != descripcion)
                {
                    descripcion = value;
                    notify(nameof(Descripcion));
                }
            }
        }
        public float UnidadEmpaque
        {
            get
            {
                return unidadEmpaque;
            }

            set
            {
                if (value != unidadEmpaque)
                {
                    unidadEmpaque = value;
                    notify(nameof(UnidadEmpaque));
                    notify(nameof(UltimoCostoPorCaja));
                }
            }
        }
        public string UnidadMedida
        {
            get
            {
                return unidadMedida;
            }

            set
            {
                if (value != unidadMedida)
                {
                    unidadMedida = value;
                    // Announced under the name "Unidad", not UnidadMedida.
                    notify("Unidad");
                }
            }
        }
        public string LineaProducto
        {
            get
            {
                return lineaProducto;
            }

            set
            {
                if (value != lineaProducto)
                {
                    lineaProducto = value;
                    notify(nameof(LineaProducto));
                }
            }
        }
        /// <summary>
        /// Read-only; returns the same backing field as LineaProducto and raises no change of its
        /// own.
        /// </summary>
        public string DD
        {
            get
            {
                return lineaProducto;
            }
        }
        public string Proveedor1
        {
            get
            {
                return proveedor1;
            }

            set
            {
                if (value != proveedor1)
                {
                    proveedor1 = value;
                    notify(nameof(Proveedor1));
                }
            }
        }
        public string Proveedor2
        {
            get
            {
                return proveedor2;
            }

            set
            {
                if (value != proveedor2)
                {
                    proveedor2 = value;
                    notify(nameof(Proveedor2));
                }
            }
        }
        public float CantidadCM
        {
            get
            {
                return cantidadCM;
            }

            set
            {
                // The extra value <= 0 test makes the clamp run even when the field already holds
                // 0. Assigning 0 to a fresh line therefore stores 1 and notifies. CantidadCB and
                // CantidadFM follow the same rule.
                if (value != cantidadCM || value <= 0)
                {
                    if (value <= 0)
                    {
                        value = 1;
                    }
                    cantidadCM = value;
                    notify(nameof(CantidadCM));
                }

            }
        }
        public float CantidadCMCJ
        {
            get
            {
                // Box count without rounding: 30 units at 12 per box gives 2.5. When UnidadEmpaque
                // is 0 the division yields infinity. Nothing announces this value when the
                // quantity or the packaging changes; the same holds for CantidadCBCJ and
                // CantidadFMCJ.
                var CantidadCMCJ = cantidadCM / UnidadEmpaque;
                return CantidadCMCJ;
            }
        }
        public float CantidadCB
        {
            get
            {
                return cantidadCB;
            }

            set
            {
                if (value != cantidadCB || value <= 0)
                {
                    if (value <= 0)
                    {
                        value = 1;
                    }
                    cantidadCB = value;
                    notify(nameof(CantidadCB));
                }

            }
        }
        public float CantidadCBCJ
        {
            get
            {
                var CantidadCBCJ = cantidadCB / UnidadEmpaque;
                return CantidadCBCJ;
            }
        }
        public float CantidadFM
        {
            get
            {
                return cantidadFM;
            }

            set
            {
                if (value != cantidadFM || value <= 0)
                {
                    if (value <= 0)
                    {
                        value = 1;
                    }
                    cantidadFM = value;
                    notify(nameof(CantidadFM));
                }
            }
        }
        public float CantidadFMCJ
        {
            get
            {
                var CantidadFMCJ = cantidadFM / UnidadEmpaque;
                return CantidadFMCJ;
            }
        }
        public float CantidadTotal
        {
            get
            {
                // Sum of the three quantities, for example 5 + 1 + 4 = 10. Each quantity is
                // positive once it has gone through its setter. This total is not announced when
                // they change.
                return CantidadCM + cantidadCB + CantidadFM;
            }
        }
        /// <summary>
        /// Plain values with no link to the quantities above or to notify.
        /// </summary>
        public float CantidadCMPXR { get; set; }
        public float CantidadCBPXR { get; set; }
        public float CantidadFMPXR { get; set; }
        public float UltimoCostoPorUnidad
        {
            get
            {
                return ultimoCostoPorUnidad;
            }

            set
            {
                if (value != ultimoCostoPorUnidad)
                {
                    ultimoCostoPorUnidad = value;
                    notify(nameof(UltimoCostoPorUnidad));
                    notify(nameof(UltimoCostoPorCaja));
                }
            }
        }
        public float UltimoCostoPorCaja
        {
            get
            {
                // Unit cost times units per box: 2.5 at 12 per box gives 30.
                var UltimoCostoPorCaja = ultimoCostoPorUnidad * unidadEmpaque;
                return UltimoCostoPorCaja;
            }
        }
        public float Existencia
        {
            get
            {
                return existencia;
            }

            set
            {
                if (value != existencia)
                {
                    existencia = value;
                    notify(nameof(Existencia));
                }
            }
        }
        public bool IsAssigned { get; set; }
        /// <summary>
        /// Can be assigned only from code in the same assembly.
        /// </summary>
        public int IndexPartida { get; internal set; }

        #endregion
    }
}
