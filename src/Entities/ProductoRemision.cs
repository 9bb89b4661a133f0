/*
 * Represents one line built from a PosVsSae row plus header and Esquema values, with totals and
 * two TotImpu amounts derived on each read. getFrom is the factory: it copies the identifiers,
 * quantity, price and cost, takes the rates from the Esquema, and reads the Inve data through
 * null-conditional access.
 */
namespace Model.Entities
{
    public class ProductoRemision
    {
        /// <summary>
        /// The defaults give Almacen 1 and TipoEle "P". Descuento, both PrecioBase values and
        /// MAN_IEPS, APL_MAN_IMP, CUOTA_IEPS and APL_MAN_IEPS are not set and stay 0 or null.
        /// </summary>
        public ProductoRemision()
        {
            CveDoc = "";
            NumPartida = 0;
            CveArt = "";
            Cant = 0;
            Precio = 0;
            Costo = 0;
            Impu1 = 0;
            Impu4 = 0;
            Comision = 0;
            Almacen = 1;
            UnidadMedida = "";
            CveObs = "";
            UltM1 = "";
            Esq = 0;
            TipoEle = "P";

        }

        public static ProductoRemision getFrom(PosVsSae pos, RemisionHeader header, Esquema esquema, 
            int ultimoMovimientoKardex, int numPartida, int almacenActual)
        {
            int cveEsq = 0;

            // When Clave does not parse as an int, TryParse leaves cveEsq at 0 and the line is
            // built anyway.
            int.TryParse(esquema.Clave, out cveEsq);

            ProductoRemision productoRemision = new ProductoRemision();
            productoRemision.CveDoc = header.CveDoc;
            productoRemision.NumPartida = numPartida;
            // The article key comes from BarCode, and Precio comes from DiscountPrice rather than
            // Price.
            productoRemision.CveArt = pos.BarCode;
            productoRemision.Cant = pos.Unit;
            productoRemision.Precio = pos.DiscountPrice;
            productoRemision.Costo = pos.costo_prom;
            productoRemision.Esq = cveEsq;
            // Impu1 takes the Ieps rate and Impu4 the Iva rate; TotImpu4 applies Impu4 on top of
            // the Impu1 amount.
            productoRemision.Impu1 = esquema.Ieps;
            productoRemision.Impu4 = esquema.Iva;
            productoRemision.Comision = 0;
            productoRemision.Almacen = almacenActual;
            // With no Inve, UnidadMedida falls back to "" while the four fields below become null.
            productoRemision.UnidadMedida = pos.Inve?.UNI_MED ?? "";            
            productoRemision.CveObs = "";
            productoRemision.UltM1 = ultimoMovimientoKardex.ToString();
            productoRemision.MAN_IEPS = pos.Inve?.MAN_IEPS;
            productoRemision.APL_MAN_IMP = pos.Inve?.APL_MAN_IMP;
            productoRemision.CUOTA_IEPS = pos.Inve?.CUOTA_IEPS;
            productoRemision.APL_MAN_IEPS = pos.Inve?.APL_MAN_IEPS;

            return productoRemision;
        }

        public int Almacen { get; set; }
        public float Cant { get; set; }

        public float Comision { get; set; }

        public float Costo { get; set; }

        public string CveArt { get; set; }

        public string CveDoc { get; set; }

        public string CveObs { get; set; }

        public float Descuento { get; set; }

        public int Esq { get; set; }

        public float Impu1 { get; set; }

        public float Impu4 { get; set; }

        public int NumPartida { get; set; }

        public float Precio { get; set; }

        public float PrecioBaseIva { get; set; }

        public float PrecioBaseIeps { get; set; }

        public string TipoEle { get; set; }

        public float TotPartida
        {
            get
            {
                // Recomputed on every read as Cant × Precio; CantTotal uses the same product.
                float total = Cant * Precio;
                return total;
            }
        }

        public float TotImpu1
        {
            get
            {
                // Per-unit amount times quantity: Precio 100, Impu1 8 and Cant 2 give 8 × 2 = 16.
                float subtotal = Precio * (Impu1 / 100);
                float totImpu1 = subtotal * Cant;
                return totImpu1;
            }
        }

        public float TotImpu4
        {
            get
            {
                // The Impu4 base includes the Impu1 amount: Precio 100, Impu1 8, Impu4 16 and Cant
                // 2 give (100 + 8) × 0.16 × 2 = 34.56.
                float subtotalIeps = Precio * (Impu1 / 100);
                float subtotal = (Precio + subtotalIeps) * (Impu4 / 100);
                float totImpu4 = subtotal * Cant;
                return totImpu4;
            }

        }
        public string UltM1 { get; set; }

        public string UnidadMedida { get; set; }

        #region Atributos calculados

        public float CantTotal
        {
            get
            {
                float cantTotal = Precio * Cant;
                return cantTotal;
            }
        }

        public string MAN_IEPS { get; set; }
        public string APL_MAN_IMP { get; set; }
        public string CUOTA_IEPS { get; set; }
        public string APL_MAN_IEPS { get; set; }

        #endregion
    }
}
