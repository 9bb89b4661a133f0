/*
 * Models the header of a merchandise distribution: identifiers, supplier name, dates, status and a
 * collection of product lines. Only Proveedor and Observaciones raise PropertyChanged, and only
 * when their value changes; the other fields are plain properties.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Model.Entities
{
    public class AltaReparticionMercancia : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Partidas starts as an empty collection, so callers can add lines without a null check.
        /// FechaElaboracion keeps DateTime's default, and FechaCancelacion stays null until it is
        /// set.
        /// </summary>
        public AltaReparticionMercancia() {
            Partidas = new ObservableCollection<AltaReparticionMercancia_Producto>();
        }
        #region <Functions>
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        public void notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion
        #region <Attributtes>
        private string proveedor;
        private string observaciones;
        #endregion
        #region <Properties>
        public int Id { get; set; }
        public string OrdenSae { get; set; }
        public string Folio { get; set; }
        public string Proveedor
        {
            get
            {
                return proveedor;
            }

            set
            {
                if (value != proveedor)
                {
                    proveedor = value;
                    notify(nameof(Proveedor));
                }
            }
        }
        public DateTime FechaElaboracion { get; set; }
        public string Observaciones
        {
            get
            {
                return observaciones;
            }

            set
            {
                if (value != observaciones)
                {
                    observaciones = value;
                    notify(nameof(Observaciones));
                }
            }
        }
        public string Estatus { get; set; }
        public DateTime? FechaCancelacion { get; set; }
        public ObservableCollection<AltaReparticionMercancia_Producto> Partidas { get; set; }
        #endregion
    }
}
