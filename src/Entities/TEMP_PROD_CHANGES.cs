/*
 * Represents a pending product change, either a price change or a new product, and maps it onto
 * the two product shapes used elsewhere. TYPE is compared with ID_TYPE_CAMBIO_PRECIO to tell the
 * kinds apart. The two factory methods copy the same source fields into different targets.
 * TAXCATEGORYID is text and is converted to a number for the tax-scheme field of each target.
 */
using System;

namespace Model.Entities{
    public class TEMP_PROD_CHANGES
    {
        public string ID { get; set; }
        public string FOLIO { get; set; }
        public DateTime DATE { get; set; }
        public string PRODUCTID { get; set; }
        public string CODE { get; set; }
        public string NAME { get; set; }
        public string MEASUREMENTUNIT { get; set; }
        public string CATEGORYID { get; set; }
        public string TAXCATEGORYID { get; set; }
        public float PRICE { get; set; }
        public int PRODUCTTYPE { get; set; }
        public int ISSCALE { get; set; }
        /// <summary>
        /// TYPE values: 1 marks a price change and 0 marks a new product.
        /// </summary>
        public static int ID_TYPE_CAMBIO_PRECIO = 1;
        public static int ID_TYPE_ALTA_PRODUCTO = 0;
        public int TYPE { get; set; }
        public int PRINTED { get; set; }
        public int DONE { get; set; }
        public DateTime DONEDATE { get; set; }
        public string DONEUSER { get; set; }
        /// <summary>
        /// True only when TYPE equals 1. A new-product row, with TYPE 0, gives false.
        /// </summary>
        public bool IsCambioPrecio { get { return TYPE == ID_TYPE_CAMBIO_PRECIO; } }
        public float PrecioConImpuestos { get; set; }

        public string CLAVEPRODSERV { get; set; }

        public string LINPROD { get; set; }

        public string COMPRADOR { get; set; }

        public string JEFEDEPARTAMENTO { get; set; }

        public string PROVEEDOR1 { get; set; }

        public string PROVEEDOR2 { get; set; }

        /// <summary>
        /// Builds the price-change form. Precio1 takes the tax-inclusive price, PROVEEDOR1 becomes
        /// ClvProv and PROVEEDOR2 becomes ClvCatProv.
        /// </summary>
        public ProductoCambioPrecio createProductoCambioPrecio() {
            ProductoCambioPrecio producto = new ProductoCambioPrecio();
                producto.Clave = CODE;
                producto.Descripcion = NAME;
                producto.UnidadMedida = MEASUREMENTUNIT;
                // A null or non-numeric tax category becomes scheme 0.
                producto.ClaveEsquemaImpu = convertToInt(TAXCATEGORYID);
                producto.Precio1 = PrecioConImpuestos;

                producto.CVE_PRODSERV = CLAVEPRODSERV;

                producto.LineaProduccion = LINPROD;

                producto.Comprador = COMPRADOR;

                producto.JefeDepartamento = JEFEDEPARTAMENTO;

                producto.ClvProv = PROVEEDOR1;

                producto.ClvCatProv = PROVEEDOR2;
            return producto;
        }

        /// <summary>
        /// Builds a new product. The four sections are created first because the assignments below
        /// write into them. MEASUREMENTUNIT is used for both the inbound and outbound unit.
        /// </summary>
        public Producto createProducto_AltaProducto() {
            Producto producto = new Producto();
                producto.DatosGenerales = new DatosGenerales();
                producto.PreciosYControl = new PreciosYControl();
                producto.RegistroYAcumulados = new RegistroYAcumulados();
                producto.DatosAdicionales = new DatosAdicionales();

                producto.DatosGenerales.Clave = CODE;
                producto.DatosGenerales.Descripcion = NAME;

                producto.DatosGenerales.Linea = LINPROD;

                producto.DatosGenerales.UnidadEntrada = MEASUREMENTUNIT;
                producto.DatosGenerales.UnidadSalida = MEASUREMENTUNIT;

                producto.DatosGenerales.CodigoProdServ = CLAVEPRODSERV;
                // Every product created here gets accounting class "G".
                producto.DatosGenerales.ClasificacionContable = "G";

                producto.PreciosYControl.Publico = PrecioConImpuestos;
                // The same tax category text goes through float parsing here, unlike the integer
                // parsing in the price-change path.
                producto.PreciosYControl.Esquema = convertToFloat(TAXCATEGORYID);

                producto.PreciosYControl.Proveedor1 = PROVEEDOR1;

                // The second supplier field is stored as the product category.
                producto.PreciosYControl.Categoria = PROVEEDOR2;

                producto.DatosAdicionales.Comprador = COMPRADOR;

                producto.DatosAdicionales.JefeDepartamento = JEFEDEPARTAMENTO;
            return producto;
        }

        /// <summary>
        /// Returns the parsed value. A null or non-numeric string yields 0, because TryParse writes
        /// 0 to its output on failure.
        /// </summary>
        private float convertToFloat(string tAXCATEGORYID, float @default = 0.0f) {
            float value = @default;
            float.TryParse(tAXCATEGORYID, out value);
            return value;
        }

        /// <summary>
        /// Uses the same parsing pattern for integers: "3" gives 3, and "3.5" or null gives 0.
        /// </summary>
        private int convertToInt(string taxId, int @default = 0) {
            int value = @default;
            int.TryParse(taxId, out value);
            return value;
        }
    }

}
