/*
 * Loads purchase-order lines from the Hoja1 sheet of an Excel workbook through the ACE OLE DB
 * provider. Each row gives a quantity, a product key, four discounts, a unit cost and a note. Only
 * the parameterless getProductos reads data. save returns false, and the lookup overloads throw
 * NotImplementedException, so callers must not rely on them with this repository.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;

namespace Model.Concrete
{
    public class ExcelProductoOrdenCompraRepository : IProductoOrdenCompraRepository
    {
        #region Properties

        public string PathFile { get; set; }
        #endregion

        public IEnumerable<ProductoOrdenCompra> getProductos()
        {
            List<ProductoOrdenCompra> productos = new List<ProductoOrdenCompra>();
            string excelConnection = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + PathFile
                + ";Extended Properties=Excel 12.0;";
            try
            {
                using (OleDbConnection connection = new OleDbConnection(excelConnection))
                {
                    connection.Open();
                    OleDbCommand command = new OleDbCommand("select * from [" + "Hoja1" +"$]", connection);
                    using (OleDbDataReader rows = command.ExecuteReader())
                    {
                        while (rows.Read())
                        {
                            ProductoOrdenCompra prodOrdenCompra = new ProductoOrdenCompra();

                            // The column order is fixed: 0 quantity, 1 key, 2 to 5 discounts, 6
                            // unit cost and 7 observation. Blank cells become empty strings.
                            string cantidadStr  = string.Format("{0}", rows[0]);
                            string clave        = string.Format("{0}", rows[1]);
                            string d1Str        = string.Format("{0}", rows[2]);
                            string d2Str        = string.Format("{0}", rows[3]);
                            string d3Str        = string.Format("{0}", rows[4]);
                            string d4Str        = string.Format("{0}", rows[5]);
                            string cUnitaria    = string.Format("{0}", rows[6]);
                            string observacion  = string.Format("{0}", rows[7]);

                            int cantidad = 0;
                            float d1 = 0, d2 = 0, d3 = 0, d4 = 0, cUnitariaFloat = 0;

                            // The quantity must parse as a whole number. A cell holding 2.5 gives
                            // the text '2.5', which int.TryParse rejects, so Cantidad becomes 0.
                            // The float fields likewise fall back to 0.
                            int.TryParse(cantidadStr, out cantidad);
                            float.TryParse(d1Str, out d1);
                            float.TryParse(d2Str, out d2);
                            float.TryParse(d3Str, out d3);
                            float.TryParse(d4Str, out d4);
                            float.TryParse(cUnitaria, out cUnitariaFloat);

                            prodOrdenCompra.Cantidad = cantidad;
                            prodOrdenCompra.Clave = clave;
                            prodOrdenCompra.Descuento1 = d1;
                            prodOrdenCompra.Descuento2 = d2;
                            prodOrdenCompra.Descuento3 = d3;
                            prodOrdenCompra.Descuento4 = d4;
                            prodOrdenCompra.CostoPorUnidad = cUnitariaFloat;
                            // The observation text is wrapped in a new Observacion even when it is
                            // empty, so Observacion is never null.
                            prodOrdenCompra.Observacion = new Observacion() { Content = observacion };
                            productos.Add(prodOrdenCompra);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Failures are logged to the console, and the rows read before them are returned.
                Console.WriteLine("Ex: {0}", exp);
            }

            return productos;
        }

        public IEnumerable<ProductoOrdenCompra> getProductos(string claveProveedor)
        {
            // Throws on every call; only the parameterless getProductos is backed by the workbook.
            throw new NotImplementedException("Funcionalidad no implementada para este repositorio...");
        }

        /// <summary>
        /// Nothing is written to the workbook, and the result is always false.
        /// </summary>
        public bool save(ProductoOrdenCompra producto)
        {
            bool result = false;

            return result;
        }

        public ProductoOrdenCompra getProductoBy(string claveArt)
        {
            throw new NotImplementedException("Funcionalidad no implementada para este repositorio...");
        }

        public IEnumerable<ProductoOrdenCompra> getProductosBy(string textToSearch)
        {
            throw new NotImplementedException("Funcionalidad no implementada para este repositorio...");
        }
    }
}
