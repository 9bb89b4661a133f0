/*
 * Keeps one product row for a bound view: Existencia values for four locations, Venta values for
 * three, prices from four suppliers and up to six stacked discounts, raising PropertyChanged when
 * a setter changes a value. Setting a Venta value recomputes that location's CompraSugerida from
 * the month lengths fixed at construction and the current Existencia, so the Existencia should be
 * set first. Setting PrecioG, PrecioM1 to PrecioM3 or Descuento1 to Descuento6 reruns
 * setPrecioMenor, which flags the lowest positive price. CostoNeto, TotalDescuento,
 * PrecioSeleccionado and the totals are recomputed on each read.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Model.Entities
{
    public class PreOrdenSylania : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the notifying properties; writing a field directly, as the Proveedor1
        /// setter does for proveedorSeleccionado, skips that property's guard and event.
        /// </summary>
        private string producto;
        private string descripcion;
        private float unidadEmpaque;
        private string lineaProducto;
        private string proveedorSeleccionado;
        private string proveedor1;
        private string proveedor2;
        private float ultimoCostoPorUnidad;
        private float existenciaCedis;
        private float existenciaCM;
        private float existenciaCB;
        private float existenciaFM;
        private float ventaCM;
        private float ventaCB;
        private float ventaFM;
        /// <summary>
        /// Captured once in the constructor and never refreshed, so an instance kept past the end
        /// of the month keeps the old month lengths.
        /// </summary>
        private int daysOfLastMonth;
        private int daysOfMonth;
        private float compraSugeridaCM;
        private float compraSugeridaCB;
        private float compraSugeridaFM;
        private float precioG;
        private string proveedorG;
        private float precioM1;
        private string proveedorM1;
        private float precioM2;
        private string proveedorM2;
        private float precioM3;
        private string proveedorM3;
        private float descuento1;
        private float descuento2;
        private float descuento3;
        private float descuento4;
        private float descuento5;
        private float descuento6;
        private float descuentoEnPorcentaje;
        private float iva;
        private float ieps;
        /// <summary>
        /// After each setPrecioMenor run exactly one of these four flags is true.
        /// </summary>
        private bool precioGEsMenor;
        private bool precioM1EsMenor;
        private bool precioM2EsMenor;
        private bool precioM3EsMenor;

        public event PropertyChangedEventHandler PropertyChanged;

        public PreOrdenSylania()
        {
            DateTime today = DateTime.Today;
            DateTime firstDayOfMonth = new DateTime(today.Year, today.Month, 1);
            // Starting from the first of the month and stepping back one month also works in
            // January: built on 10 March of a non-leap year, daysOfLastMonth is 28 and daysOfMonth
            // is 31.
            DateTime dateForLastDaysOfMonth = firstDayOfMonth.AddMonths(-1);

            daysOfLastMonth = DateTime.DaysInMonth(dateForLastDaysOfMonth.Year, dateForLastDaysOfMonth.Month);
            daysOfMonth = DateTime.DaysInMonth(today.Year, today.Month);
        }

        /// <summary>
        /// Does nothing when no handler is attached. An empty name, as passed by the CompraSugerida
        /// setters, tells bound views that every property may have changed.
        /// </summary>
        public void notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public String Producto
        {
            get { return producto; }
            set {
                // Setters compare first, so assigning the current value raises no event; most
                // setters in the class follow this pattern.
                if (value != producto)
                {
                    producto = value;
                    notify("Producto");                    
                }
            }
        }

        public String Descripcion
        {
            get { return descripcion; }
            set {
                if (value != descripcion)
                {
                    descripcion = value;
                    notify("Descripcion");
                }
            }
        }

        public float UnidadEmpaque
        {
            get { return unidadEmpaque; }
            set
            {
                if (value != unidadEmpaque)
                {
                    unidadEmpaque = value;
                    notify("UnidadEmpaque");
                    // UltimoCostoPorCaja is derived from this value, so it is announced too.
                    notify("UltimoCostoPorCaja");
                }                
            }
        }

        public String LineaProducto
        {
            get { return lineaProducto; }
            set {
                if (value != lineaProducto)
                {
                    lineaProducto = value;
                    notify("LineaProducto");
                }                
            }
        }

        public String DD
        {
            get {
                var dd = "";
                // Returns the two characters at positions 1 and 2 when there are at least three:
                // "A12X" gives "12". A null or shorter value gives the empty string, since a null
                // length never compares as at least 3.
                if (LineaProducto?.Length >= 3) return LineaProducto?.Substring(1,2);
                return dd;
            }
        }

        public String ProveedorSeleccionado
        {
            get { return proveedorSeleccionado; }
            set {
                if (value != proveedorSeleccionado)
                {
                    proveedorSeleccionado = value;
                    notify("ProveedorSeleccionado");
                }                
            }
        }

        public float PrecioSeleccionado
        {
            get {
                // CostoNeto, the discounted PrecioG, is the fallback when no supplier name
                // matches; the M1 to M3 branches return the undiscounted prices.
                float precio = this.CostoNeto;

                // Reading this property can write: a null selection is replaced by the empty
                // string through the setter, which raises a ProveedorSeleccionado notification, so
                // the ToLower calls below never see null.
                if(String.IsNullOrEmpty(ProveedorSeleccionado))
                {
                    ProveedorSeleccionado = "";
                }

                // Names are compared case-insensitively. When several suppliers share a name, the
                // last match wins, so M3 beats M2, M1 and G. A null supplier name matches nothing;
                // any error is logged, and the price found up to that point is returned.
                try
                {
                    if(ProveedorSeleccionado.ToLower().Equals(proveedorG?.ToLower()))
                    {
                        precio = CostoNeto;
                    }

                    if (ProveedorSeleccionado.ToLower().Equals(proveedorM1?.ToLower()))
                    {
                        precio = precioM1;
                    }

                    if (ProveedorSeleccionado.ToLower().Equals(proveedorM2?.ToLower()))
                    {
                        precio = precioM2;
                    }

                    if (ProveedorSeleccionado.ToLower().Equals(proveedorM3?.ToLower()))
                    {
                        precio = precioM3;
                    }
                }
                catch(Exception e)
                {
                    Console.WriteLine($"Error: {e}");
                }

                return precio;
            }             
        }

        public String Proveedor1
        {
            get { return proveedor1; }
            set {
                if (value != proveedor1)
                {
                    proveedor1 = value;
                    notify("Proveedor1");
                    // Only an empty selection is filled, so the first non-empty Proveedor1 becomes
                    // the selected supplier and later changes to Proveedor1 leave the selection
                    // alone. The field is written directly, so the notification is raised by hand.
                    if (String.IsNullOrEmpty(proveedorSeleccionado))
                    {
                        proveedorSeleccionado = Proveedor1;
                        notify("ProveedorSeleccionado");
                    }
                }
            }
        }

        public String Proveedor2
        {
            get { return proveedor2; }
            set { 
                if (value != proveedor2)
                {
                    proveedor2 = value;
                    notify("Proveedor2");
                }
            
            }
        }

        public float UltimoCostoPorUnidad
        {
            get { return ultimoCostoPorUnidad; }
            set {
                if (value != ultimoCostoPorUnidad) 
                {
                    ultimoCostoPorUnidad = value;
                    notify("UltimoCostoPorUnidad");
                    notify("UltimoCostoPorCaja");
                }                
            }
        }

        public float UltimoCostoPorCaja
        {
            get 
            {
                // Computed on each read: 2.5 per unit with UnidadEmpaque 12 gives 30.
                float costo = this.ultimoCostoPorUnidad * this.unidadEmpaque;
                return costo;
            }
        }

        public float ExistenciaCedis
        {
            get { return existenciaCedis; }
            set { 
                if(value != existenciaCedis)
                {
                    existenciaCedis = value;
                    notify("ExistenciaCedis");
                }
            }
        }

        public float ExistenciaCM
        {
            get { return existenciaCM; }
            set {
                if (value != existenciaCM)
                {
                    existenciaCM = value;
                    notify("ExistenciaCM");
                }
            }
        }

        public float ExistenciaCB
        {
            get { return existenciaCB; }
            set 
            {
                if (value != existenciaCB)
                {
                    existenciaCB = value;
                    notify("ExistenciaCB");
                }
            }
        }

        public float ExistenciaFM
        {
            get { return existenciaFM; }
            set 
            {
                if (value != existenciaFM)
                {
                    existenciaFM = value;
                    notify("ExistenciaFM");
                }
            }
        }

        public float ExitenciaTotal
        {
            // Sums all four Existencia values, Cedis included, although VentaTotal has no Cedis
            // term.
            get { return ExistenciaCedis + ExistenciaCM + ExistenciaCB + ExistenciaFM; }
        }

        public float VentaCM
        {
            get { return ventaCM; }
            set 
            {
                if(value != ventaCM)
                {
                    ventaCM = value;
                    // Takes the daily rate from the previous month, scales it to this month and
                    // subtracts ExistenciaCM: VentaCM 300 with 30 and 31 days and ExistenciaCM 100
                    // gives 310 − 100 = 210. Going through the property lets its setter clamp
                    // negatives to 0. A later change to ExistenciaCM alone does not recompute
                    // this.
                    CompraSugeridaCM = ((VentaCM / daysOfLastMonth) * daysOfMonth) - ExistenciaCM;
                    notify("VentaCM");
                    notify("CompraSugeridaCM");
                }
            }
        }

        public float VentaCB
        {
            get { return ventaCB; }
            set {
                if(value != ventaCB)
                {
                    ventaCB = value;
                    // Same formula as VentaCM, using ExistenciaCB as it stands at this moment.
                    CompraSugeridaCB = ((VentaCB / daysOfLastMonth) * daysOfMonth) - ExistenciaCB;
                    notify("VentaCB");
                    notify("CompraSugeridaCB");
                }
            }
        }

        public float VentaFM
        {
            get { return ventaFM; }
            set {
                if(value != ventaFM)
                {
                    ventaFM = value;
                    // Same formula again with ExistenciaFM; the CompraSugeridaFM setter also
                    // raises its own all-properties notification.
                    CompraSugeridaFM = ((VentaFM / daysOfLastMonth) * daysOfMonth) - ExistenciaFM;
                    notify("VentaFM");
                    notify("CompraSugeridaFM ");
                }
            }
        }

        public float VentaTotal
        {
            // Adds only the three Venta values; DiasInventario divides it by daysOfLastMonth.
            get { return VentaCM + VentaCB + ventaFM; }
        }

        public float DiasInventario
        {
            get {
                // Both zero checks return 0 instead of dividing by zero. Otherwise ExitenciaTotal
                // is divided by the daily Venta rate of the previous month: ExitenciaTotal 90,
                // VentaTotal 300 and 30 days give 90 / 10 = 9.
                if (ExitenciaTotal == 0)
                {
                    return 0;
                }
                else if (VentaTotal == 0)
                {
                    return 0;
                }
                else
                {
                    return ExitenciaTotal / (VentaTotal / daysOfLastMonth);
                }
            }
        }

        /// <summary>
        /// Plain auto-properties: they raise no PropertyChanged, so a bound view shows only the
        /// values present when it reads them.
        /// </summary>
        public DateTime FechaUltimoPedido { get; set; }
        public float CantidadUltimoPedido { get; set; }
        public DateTime FechaUltimoRecibo { get; set; }
        public float CantidadUltimoRecibo { get; set; }

        public float CompraSugeridaCedis
        {
            // Always 0, so CompraSugeridaTotalPZ effectively sums only CM, CB and FM.
            get { return 0; }
        }

        public float CompraSugeridaCM
        {
            get { return compraSugeridaCM; }
            set { 
                if(value != compraSugeridaCM)
                {
                    compraSugeridaCM = value;
                    // The clamp runs after the comparison, so any negative input stores 0. The
                    // empty-name notification then refreshes every bound property, including the
                    // totals built on this value; CB and FM below do the same.
                    if (compraSugeridaCM < 0) compraSugeridaCM = 0;
                    notify("");
                }
            }
        }

        public float CompraSugeridaCB
        {
            get { return compraSugeridaCB; }
            set {
                if (value != compraSugeridaCB)
                {
                    compraSugeridaCB = value;
                    if (compraSugeridaCB < 0) compraSugeridaCB = 0;
                    notify("");
                }
            }
        }

        public float CompraSugeridaFM
        {
            get { return compraSugeridaFM; }
            set {
                if (value != compraSugeridaFM)
                {
                    compraSugeridaFM = value;
                    if (compraSugeridaFM < 0) compraSugeridaFM = 0;
                    notify("");
                }
            }
        }

        public float CompraSugeridaTotalPZ
        {
            get { return CompraSugeridaCedis + CompraSugeridaCM + CompraSugeridaCB + CompraSugeridaFM; }
        }

        public float CompraSugeridaTotalCJ
        {
            // Plain float division with no rounding: 210 pieces at UnidadEmpaque 12 give 17.5. An
            // UnidadEmpaque of 0 yields Infinity, or NaN when the total is also 0, rather than an
            // exception.
            get { return CompraSugeridaTotalPZ / UnidadEmpaque; }
        }

        public float PrecioG
        {
            get { return precioG; }
            set
            {
                if (value != precioG)
                {
                    precioG = value;
                    // Reruns the lowest-price check before notifying, then announces the values
                    // derived from PrecioG.
                    setPrecioMenor();
                    notify("PrecioG");                    
                    notify("CostoNeto");
                    // PrecioSeleccionado falls back to CostoNeto, so a PrecioG change can alter
                    // it.
                    notify("PrecioSeleccionado");
                    notify("TotalConDescuentoG");
                }
            }
        }

        public String ProveedorG
        {
            get { return proveedorG; }
            set {
                if (value != proveedorG)
                {
                    proveedorG = value;
                    notify("ProveedorG");
                }
            }
        }

        public float PrecioM1
        {
            get { return precioM1; }
            set {
                if (value != precioM1)
                {
                    precioM1 = value;
                    // PrecioM1 is one of the candidates in setPrecioMenor, so the flags are
                    // recalculated; M2 and M3 do the same.
                    setPrecioMenor();
                    notify("PrecioM1");
                    notify("TotalPartidaM1");
                }                
            }
        }

        public String ProveedorM1
        {
            get { return proveedorM1; }
            set {
                if (value != proveedorM1)
                {
                    proveedorM1 = value;
                    notify("ProveedorM1");
                }
            }
        }

        public float PrecioM2
        {
            get { return precioM2; }
            set 
            {
                if (value != precioM2)
                {
                    precioM2 = value;
                    setPrecioMenor();
                    notify("PrecioM2");
                    notify("TotalPartidaM2");
                }
            }
        }

        public String ProveedorM2
        {
            get { return proveedorM2; }
            set {
                if (value != proveedorM2)
                {
                    proveedorM2 = value;
                    notify("ProveedorM2");
                }                
            }
        }
        
        public float PrecioM3
        {
            get { return precioM3; }
            set {
                if (value != precioM3)
                {
                    precioM3 = value;
                    setPrecioMenor();
                    notify("PrecioM3");
                    notify("TotalPartidaM3");
                }                
            }
        }

        public String ProveedorM3
        {
            get { return proveedorM3; }
            set {
                if (value != proveedorM3)
                {
                    proveedorM3 = value;
                    notify("ProveedorM3");
                }                
            }
        }

        public float Descuento1
        {
            get { return descuento1; }
            set {
                if(value != descuento1)
                {
                    descuento1 = value;
                    notify("Descuento1");
                    // Discounts change CostoNeto, which is a candidate in setPrecioMenor, so the
                    // check is rerun after the notifications. Descuento2 to Descuento6 follow the
                    // same steps.
                    notify("CostoNeto");
                    notify("TotalPartidaM1");
                    notify("TotalPartidaM2");
                    notify("TotalPartidaM3");
                    setPrecioMenor();
                }                
            }
        }

        public float Descuento2
        {
            get { return descuento2; }
            set { 
                if (value != descuento2)
                {
                    descuento2 = value;
                    notify("Descuento2");
                    notify("CostoNeto");
                    notify("TotalPartidaM1");
                    notify("TotalPartidaM2");
                    notify("TotalPartidaM3");
                    setPrecioMenor();
                }            
            }
        }

        public float Descuento3
        {
            get { return descuento3; }
            set {
                if (value != descuento3)
                {
                    descuento3 = value;
                    notify("Descuento3");
                    notify("CostoNeto");
                    notify("TotalPartidaM1");
                    notify("TotalPartidaM2");
                    notify("TotalPartidaM3");
                    setPrecioMenor();
                }
            }
        }

        public float Descuento4
        {
            get { return descuento4; }
            set {
                if (value != descuento4)
                {
                    descuento4 = value;
                    notify("Descuento4");
                    notify("CostoNeto");
                    notify("TotalPartidaM1");
                    notify("TotalPartidaM2");
                    notify("TotalPartidaM3");
                    setPrecioMenor();
                }            
            }
        }

        public float Descuento5
        {
            get { return descuento5; }
            set {
                if (value != descuento5)
                {
                    descuento5 = value;
                    notify("Descuento5");
                    notify("CostoNeto");
                    notify("TotalPartidaM1");
                    notify("TotalPartidaM2");
                    notify("TotalPartidaM3");
                    setPrecioMenor();
                }
            }
        }

        public float Descuento6
        {
            get { return descuento6; }
            set {
                if (value != descuento6)
                {
                    descuento6 = value;
                    notify("Descuento6");
                    notify("CostoNeto");                    
                    notify("TotalPartidaM1");
                    notify("TotalPartidaM2");
                    notify("TotalPartidaM3");
                    setPrecioMenor();
                }
            }
        }

        public float DescuentoEnPorcentaje
        {
            get { return descuentoEnPorcentaje; }
            set { 
                // No equality guard, so every assignment raises the event; no other member of this
                // class reads this value.
                descuentoEnPorcentaje = value;
                notify("DescuentoEnPorcentaje");
            }
        }

        public float TotalCantidad
        {
            get 
            {
                // Same sum as CompraSugeridaTotalPZ while CompraSugeridaCedis stays 0.
                float compraSugerida = CompraSugeridaCM + CompraSugeridaCB + CompraSugeridaFM;
                return compraSugerida;
            }
        }

        public float TotalDescuento
        {
            get { 
                float d1 = Descuento1 / 100;
                float d2 = Descuento2 / 100;
                float d3 = Descuento3 / 100;
                float d4 = Descuento4 / 100;
                float d5 = Descuento5 / 100;
                float d6 = Descuento6 / 100;
                // Discounts compound rather than add: 10 and 5 give 1 − 0.90 × 0.95 = 0.145,
                // returned as 14.5. All zeros give 0, and any single 100 gives 100.
                float total = 1 - ((1 - d1) * (1 - d2) * (1 - d3) * (1 - d4) * (1 - d5) * (1 - d6));
                total *= 100;
                return total; 
            }
        }

        public float TotalConDescuentoG
        {
            get { 
                // Returns the discount portion of the G amount: TotalCantidad 10 at PrecioG 20 is
                // 200, and with a TotalDescuento of 14.5 the result is 29.
                float total = TotalCantidad * PrecioG;
                float totalDescuento = total * (TotalDescuento / 100);
                
                return totalDescuento; 
            }
        }

        public float TotalPartidaM1
        {
            get { 
                // Quantity times the raw PrecioM1; no discount is applied to the M1 to M3 totals.
                float total = TotalCantidad * PrecioM1;
                
                return total; 
            }
        }

        public float TotalPartidaM2
        {
            get {
                float total = TotalCantidad * PrecioM2;
                
                return total; 
            }
        }

        public float TotalPartidaM3
        {
            get { 
                float total = TotalCantidad * PrecioM3;
                
                return total; 
            }
        }

        public float Iva
        {
            get { return iva; }
            set {
                if (value != iva)
                {
                    iva = value;
                    notify("Iva");
                }
            }
        }

        public float Ieps
        {
            get { return ieps; }
            set {
                if (value != ieps)
                {
                    ieps = value;
                    notify("Ieps");
                }
            }
        }

        public void setPrecioMenor()
        {
            // All four flags are cleared first, each raising its own event, so a listener briefly
            // sees every flag false before one is set.
            PrecioGEsMenor = false;
            PrecioM1EsMenor = false;
            PrecioM2EsMenor = false;
            PrecioM3EsMenor = false;
            // Each run logs the product code, the candidate count and the winning flag to the
            // console.
            Console.WriteLine(producto);
            // Candidates are precioG and CostoNeto under tag 1 and precioM1 to precioM3 under tags
            // 2 to 4.
            var lista = new[]
            {
                new b<bool, float, int>(false, precioG, 1),
                new b<bool, float, int>(false, CostoNeto, 1),
                new b<bool, float, int>(false, precioM1, 2),
                new b<bool, float, int>(false, precioM2, 3),
                new b<bool, float, int>(false, precioM3, 4),
            }.ToList();

            // Non-positive prices, such as an unset 0, are dropped so they cannot count as the
            // lowest.
            lista.RemoveAll(i => i.value <= 0);

            Console.WriteLine("count: " + lista.Count);
            
            // OrderBy is stable, so on a tie the earlier candidate wins: PrecioG 100 with a 10
            // discount gives CostoNeto 90, and an M1 also at 90 still leaves G flagged.
            var min = lista.OrderBy(i => i.value).FirstOrDefault();

            // Tags 2 to 4 set the matching M flag; tag 1 falls to the default case and sets
            // PrecioGEsMenor.
            switch(min.tag)
            {
                case 2: PrecioM1EsMenor = true; Console.WriteLine("PrecioM1EsMenor"); break;
                case 3: PrecioM2EsMenor = true; Console.WriteLine("PrecioM2EsMenor"); break;
                case 4: PrecioM3EsMenor = true; Console.WriteLine("PrecioM3EsMenor"); break;
                default: PrecioGEsMenor = true; Console.WriteLine("PrecioMGEsMenor"); break;
            }
        }

        public bool PrecioGEsMenor
        {
            get { return precioGEsMenor; }
            set
            {
                // No equality guard, so setPrecioMenor's clear-then-set always raises events for
                // these flags.
                precioGEsMenor = value;
                notify("PrecioGEsMenor");
            }
        }

        public bool PrecioM1EsMenor
        {
            get { return precioM1EsMenor; }
            set
            {
                precioM1EsMenor = value;
                notify("PrecioM1EsMenor");
            }
        }

        public bool PrecioM2EsMenor
        {
            get { return precioM2EsMenor; }
            set
            {
                precioM2EsMenor = value;
                notify("PrecioM2EsMenor");
            }
        }

        public bool PrecioM3EsMenor
        {
            get { return precioM3EsMenor; }
            set
            {
                precioM3EsMenor = value;
                notify("PrecioM3EsMenor");
            }
        }

        public float CostoNeto
        {
            get
            {
                // Converts the compound percentage to a factor: PrecioG 100 with discounts 10 and
                // 5 gives 100 × 0.855 = 85.5. Each read writes three console lines, and both
                // setPrecioMenor and PrecioSeleccionado read it.
                float totalDescuentos = 1 - (TotalDescuento / 100);

                float neto = PrecioG * totalDescuentos;

                Console.WriteLine("Total descuento: " + totalDescuentos);
                Console.WriteLine("Costo neto: " + neto);
                Console.WriteLine("*********************");

                return neto;
            }
        }
    }
}
