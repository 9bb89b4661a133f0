/*
 * Models one purchase order line whose amounts are based on CostoPorUnidad and Cantidad, with
 * packaging, stock and return-cost figures derived from them. Most setters store only changed
 * values and raise PropertyChanged through notify; Cantidad and CostoPorUnidad also announce
 * TotalPartida. The effective discount percentage is either the stored Descuento or, when
 * UseDescuentoEnCascada is on, the value from the attached DescuentoEnCascada. Every figure that
 * involves the discount reads it through the Descuento getter. Two factories build a line from a
 * stored order row or from a product chosen for a new order.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Model.Entities
{
    public class AltaOrdenCompraSae_Partida : IDocumentoBaseCompra_Partida, INotifyPropertyChanged
    {
        public AltaOrdenCompraSae_Partida()
        {
            Observacion = new Observacion();
            UseDescuentoEnCascada = false;
            // DescuentoEnCascada is constructed with this line as its argument. cantidad is
            // written straight to the field, so a new line starts at quantity 1 without raising a
            // notification.
            DescuentoEnCascada = new Entities.DescuentoEnCascada(this);
            cantidad = 1;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        #region <Functions>
        public void notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion
        #region <Attributes>
        private float cantidad;
        private string producto;
        private string descripcion;
        private float precio;
        private bool isBindingToDocument;
        private int numeroAlmacen;
        private string unidadMedida;
        private float ieps;
        private float iva;
        private float costoPorUnidad;
        private float descuento;
        private float unidadEmpaque;
        #endregion
        #region <Properties>
        public string FolioOrden { get; set; }
        public int IndexPartida { get; set; }
        public int NumPartida { get; set; }
        public string Descripcion
        {
            set
            {
                if (value != descripcion)
                {
                    descripcion = value;
                    notify(nameof(Descripcion));
                }
            }
            get
            {
                return this.descripcion;
            }
        }
        public string Producto
        {
            set
            {
                if (value != producto)
                {
                    producto = value;
                    // Any change of product marks the line unassigned. Both factories set
                    // IsAssigned to true after Producto for this reason; swapping that order would
                    // leave new lines unassigned.
                    IsAssigned = false;
                    notify(nameof(Producto));
                }
            }
            get
            {
                return this.producto;
            }
        }
        public int NumeroAlmacen
        {
            get
            {
                return this.numeroAlmacen;
            }
            set
            {
                if (value != numeroAlmacen)
                {
                    numeroAlmacen = value;
                    notify(nameof(NumeroAlmacen));
                }
            }
        }
        public float PXR { get; set; }
        public float Cajas
        {
            get
            {
                // Whole boxes needed, rounded up: 25 units at 12 per box gives 2.08, so 3. Neither
                // factory sets UnidadEmpaque, and while it is 0 the float division yields
                // infinity.
                return (float)Math.Ceiling(Cantidad / UnidadEmpaque);
            }
        }
        public float Cantidad
        {
            set
            {
                if (value != cantidad)
                {
                    // Since the field starts at 1, assigning 0 or a negative value always ends at
                    // 1. For example, going from 5, assigning -2 stores 1.
                    if (value <= 0)
                    {
                        value = 1;
                    }
                    cantidad = value;
                    notify(nameof(Cantidad));
                    notify(nameof(TotalPartida));
                }
            }
            get
            {
                return this.cantidad;
            }
        }
        public float CantidadEsperada { get; set; }
        public bool SurtidaParcialmente
        {
            get
            {
                // True only when more than the expected quantity is recorded, for example 12
                // received against 10 expected. Neither factory sets CantidadEsperada, so it is 0
                // for their lines and any quantity counts.
                var SurtidaParcialmente = (this.Cantidad - this.CantidadEsperada) > 0;
                return SurtidaParcialmente;
            }
        }
        public float PrecioUnitario
        {
            set
            {
                if (value != precio)
                {
                    precio = value;
                    // The price is announced under the name "Precio". TotalPartida is announced
                    // too, although it is computed from CostoPorUnidad, not from this value.
                    notify("Precio");
                    notify(nameof(TotalPartida));
                }
            }
            get
            {
                return this.precio;
            }
        }
        public float CostoPorCaja
        {
            get
            {
                // Both factors are rounded to two decimals, to even on midpoints, before
                // multiplying: 12 per box at 3.456 gives 12 * 3.46 = 41.52.
                var costo = (float)(Math.Round(UnidadEmpaque, 2) * Math.Round(CostoPorUnidad, 2));
                return costo;
            }
        }
        public float CostoPorUnidad
        {
            set
            {
                if (value != costoPorUnidad)
                {
                    costoPorUnidad = value;
                    notify(nameof(CostoPorUnidad));
                    notify(nameof(TotalPartida));
                }
            }
            get
            {
                return this.costoPorUnidad;
            }
        }
        public float Ieps
        {
            set
            {
                if (value != ieps)
                {
                    ieps = value;
                    notify(nameof(Ieps));
                }
            }
            get
            {
                return this.ieps;
            }
        }
        public float Iva
        {
            set
            {
                // Unlike the other setters, this one assigns and notifies even when the value is
                // unchanged.
                iva = value;
                notify(nameof(Iva));
            }
            get
            {
                return this.iva;
            }
        }
        public float TotalPartida
        {
            get
            {
                var TotalPartidaReal = Cantidad * CostoPorUnidad;
                return TotalPartidaReal;
            }
        }
        public float TotalIeps
        {
            get
            {
                // Impuesto computes the tax from the unit cost, quantity, the derived
                // TotalDescuento and the rates.
                var TotalIeps = Impuesto.CalcularIeps(
                    this.CostoPorUnidad,
                    this.Cantidad,
                    this.TotalDescuento,
                    this.Ieps
                    );
                return TotalIeps;
            }
        }
        public float TotalIva
        {
            get
            {
                var TotalIva = Impuesto.CalcularIva(
                    this.CostoPorUnidad,
                    this.Cantidad,
                    this.TotalDescuento,
                    this.Ieps,
                    this.Iva
                    );
                return TotalIva;
            }
        }
        public bool UseDescuentoEnCascada { get; set; }
        public DescuentoEnCascada DescuentoEnCascada { get; set; }
        public float Descuento
        {
            set
            {
                if (value != descuento)
                {
                    descuento = value;
                    notify(nameof(Descuento));
                }
            }
            get
            {
                // While cascading is on, the stored field is ignored. The setter above still
                // writes the field and compares against it, not against this getter.
                if (UseDescuentoEnCascada)
                {
                    return this.DescuentoEnCascada.DescuentoEnPorcentaje;
                }
                else
                {
                    return this.descuento;
                }
            }
        }
        public float UnidadEmpaque
        {
            get { return this.unidadEmpaque; }
            set
            {
                if (value != unidadEmpaque)
                {
                    unidadEmpaque = value;
                    notify(nameof(UnidadEmpaque));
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
                    notify(nameof(UnidadMedida));
                }
            }
        }
        public string TipoProducto { get; set; }
        public int ClaveObservacionKardex { get; set; }
        public int ClaveFolioKardex { get; set; }
        public float CostoDevolucion
        {
            get
            {
                // Unit cost net of the effective discount: a cost of 50 with 10% gives 45.
                var CostoDevolucion = CostoPorUnidad - ((CostoPorUnidad * Descuento) / 100);
                return CostoDevolucion;
            }
        }
        public int NumeroMovimientoKardex { get; set; }
        public int Esquema { get; set; }
        public float Existencia { get; set; }
        public float CostoPromedio { get; set; }
        public float NuevaExistencia
        {
            get
            {
                // Stock after this line is received: 8 on hand plus a quantity of 4 gives 12.
                return Existencia + cantidad;
            }
        }
        public float TotalDescuento
        {
            get
            {
                // Discount amount from the effective percentage: a line total of 200 with 15%
                // gives 30.
                var TotalDescuento = this.TotalPartida * (this.Descuento / 100);
                return TotalDescuento;
            }
        }
        public bool IsAssigned { get; set; }
        public bool IsBindingToDocument
        {
            get
            {
                return this.isBindingToDocument;
            }
            set
            {
                if (value != isBindingToDocument)
                {
                    isBindingToDocument = value;
                    notify(nameof(IsBindingToDocument));
                }
            }
        }
        public Observacion Observacion { get; set; }
        #endregion
        #region <Factory>
        /// <summary>
        /// Maps a stored order row. PrecioUnitario and CostoPorUnidad both take the row's cost, and
        /// Existencia is forced to 0. NumeroAlmacen, Esquema and UnidadEmpaque keep their defaults.
        /// PXR is copied as stored rather than derived.
        /// </summary>
        public static AltaOrdenCompraSae_Partida FromPartidaCOMPO(PAR_COMPO partida)
        {
            AltaOrdenCompraSae_Partida model = new AltaOrdenCompraSae_Partida();
            model.IsBindingToDocument = true;
            model.FolioOrden = partida.CVE_DOC;
            model.Cantidad = partida.CANT;
            model.PXR = partida.PXR;
            model.Descripcion = partida.DESCR_ART;
            model.Producto = partida.CVE_ART;
            model.IsAssigned = true;
            model.TipoProducto = partida.TIPO_PROD;
            model.UnidadMedida = partida.UNI_VENTA;
            model.Existencia = 0;
            model.Descuento = partida.DESCU;
            model.Ieps = partida.IMPU1;
            model.Iva = partida.IMPU4;
            model.PrecioUnitario = partida.COST;
            model.CostoPorUnidad = partida.COST;
            model.NumPartida = partida.NUM_PAR;
            return model;
        }
        /// <summary>
        /// Builds a line for a new order from a chosen product and the header's folio. Observacion
        /// is assigned the product's own object, so the line and the product share it. Existencia
        /// and CostoPromedio are taken from the product's stock figures.
        /// </summary>
        public static AltaOrdenCompraSae_Partida from(ProductoOrdenCompra producto, string folioCompra)
        {
            AltaOrdenCompraSae_Partida model = new AltaOrdenCompraSae_Partida();
            model.Cantidad = producto.Cantidad;
            model.Producto = producto.Clave;
            model.IsAssigned = true;
            model.CostoPorUnidad = producto.CostoPorUnidad;
            model.CostoPromedio = producto.COSTO_PROM;
            model.Descuento = producto.TotalDescuentoPorcentaje;
            model.Esquema = producto.EsquemaImpuesto;
            model.Existencia = producto.EXIST;
            model.FolioOrden = folioCompra;
            model.Ieps = producto.IEPS;
            model.Iva = producto.IVA;
            model.NumPartida = producto.NumeroPartida;
            model.NumeroAlmacen = producto.NumeroAlmacen;
            model.Observacion = producto.Observacion;
            model.PrecioUnitario = producto.Precio;
            model.TipoProducto = producto.TipoProducto;
            model.UnidadMedida = producto.Unidad;
            return model;
        }
        #endregion
    }
}
