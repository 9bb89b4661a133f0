/*
 * Represents one line of a quotation with quantity, unit price, tax rates, stock, discount and
 * commission, raising PropertyChanged for the editable fields. TotalPartida is quantity times
 * PrecioUnitario. TotalDescuento is a plain settable amount that TotalIeps and TotalIva hand to
 * Impuesto together with price, quantity and rates.
 */
using System;
using System.ComponentModel;


namespace Model.Entities
{
    public class AltaCotizacionSae_Partida : IDocumentoBaseFactura_Partida, INotifyPropertyChanged
    {
        private float cantidad;
        private string producto;
        private string descripcion;
        private string unidad;
        private float precioUnitario;
        private float ieps;
        private float iva;
        private float existencia;
        private float comision;
        private float descuento;

        public event PropertyChangedEventHandler PropertyChanged;

        public AltaCotizacionSae_Partida()
        {
            this.Observacion = new Observacion();
        }

        #region NotifyPropChanged
        
        public void notify(String propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        /// <summary>
        /// Keeps the margin price and the selling price equal. PrecioUnitario goes through its
        /// setter, so TotalPartida is announced, while PrecioConMargen raises nothing.
        /// </summary>
        public void setPrecioConMargen(float precioConMargen)
        {
            this.PrecioUnitario = precioConMargen;
            this.PrecioConMargen = precioConMargen;
        }

        #region Propiedades
        

        #region INotifyProperty_Changed
        /// <summary>
        /// Unlike the purchase line, any quantity is accepted, including zero or negative values.
        /// TotalPartida is announced because it derives from this value.
        /// </summary>
        public float Cantidad 
        { 
            get { return cantidad; } 
            set { 
                if (value != cantidad) { cantidad = value; notify("Cantidad"); notify("TotalPartida"); } 
            } 
        }

        public string Producto 
        { 
            get { return producto; } 
            set { 
                if (value != producto) { producto = value; notify("Producto"); } 
            } 
        }

        public string Descripcion 
        { 
            get { return descripcion; } 
            set { if (value != descripcion) { descripcion = value; notify("Descripcion"); } } 
        }

        public string Unidad 
        { 
            get { return unidad; } 
            set { if (value != unidad) { unidad = value; notify("Unidad"); } } 
        }

        public float PrecioUnitario 
        { 
            get { return precioUnitario; } 
            set { if (value != precioUnitario) { precioUnitario = value; notify("PrecioUnitario"); notify("TotalPartida"); } } 
        }

        public float Ieps 
        { 
            get { return ieps; } 
            set { if (value != ieps) { ieps = value; notify("Ieps"); } } 
        }

        public float Iva 
        { 
            get { return iva; } 
            set { if (value != iva) { iva = value; notify("Iva"); } } 
        }

        public float Existencia
        { get { return existencia; } set { if (value != existencia) { existencia = value; notify("Existencia"); } } }

        /// <summary>
        /// Written by the quotation header's Descuento setter for every line.
        /// </summary>
        public float Descuento 
        { get { return descuento; } set { if (value != descuento) { descuento = value; notify("Descuento"); } } }


        /// <summary>
        /// The quotation header's Comision setter overwrites this on every line.
        /// </summary>
        public float Comision
        { 
            get { return comision; } 
            set { if (value != comision) { comision = value; notify("Comision"); } } 
        }
        #endregion

        /// <summary>
        /// Reads the backing fields directly: 4 units at 25.5 give 102. No discount is subtracted
        /// here.
        /// </summary>
        public float TotalPartida 
        { 
            get { 
                float total = cantidad * precioUnitario;
                return total;
            } 
        }

        public float TotalIeps 
        { 
            get {
                float ieps = Impuesto.CalcularIeps(this.PrecioUnitario, this.Cantidad, this.TotalDescuento, this.Ieps);
                return ieps;
            }
        }

        /// <summary>
        /// Uses the discount amount held in TotalDescuento, not the Descuento rate, so changing
        /// Descuento alone leaves the taxes unchanged.
        /// </summary>
        public float TotalIva 
        { 
            get { 
                float iva = Impuesto.CalcularIva(this.PrecioUnitario, this.Cantidad, this.TotalDescuento, this.Ieps, this.Iva);
                return iva;
            } 
        }

        public string Linea
        { get; set; }
        public bool IsAssigned
        { get; set; }
        /// <summary>
        /// A plain auto-property here, so changes raise no PropertyChanged.
        /// </summary>
        public Boolean IsBindingToDocument
        { get; set; }
        
        /// <summary>
        /// Set by setPrecioConMargen together with PrecioUnitario.
        /// </summary>
        public float PrecioConMargen
        { get; set; }
        public float Costo
        { get; set; }
        /// <summary>
        /// Set from outside as an amount; the Descuento setter does not recompute it.
        /// </summary>
        public float TotalDescuento
        { get; set; }
        public string TipoProd
        { get; set; }
        public int NumPartida
        { get; set; }
        public int NumeroAlmacen
        { get; set; }
        public Observacion Observacion
        { get; set; }
        public TipoVenta TipoVenta
        { get; set; }
        #endregion
    }
}
