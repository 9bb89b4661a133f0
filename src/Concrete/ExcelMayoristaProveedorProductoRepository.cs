/*
 * Reads a supplier price list from the Hoja1 sheet of an Excel workbook through the ACE OLE DB
 * provider. Each row becomes a product with a list price, six discounts, standard units and a
 * supplier key. Values are read by column position and numbers are parsed leniently. PathFile must
 * be set first; save and deleteAllBy write nothing.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;

namespace Model.Concrete
{
    public class ExcelMayoristaProveedorProductoRepository : IMayoristaProveedorProductoRepository
    {
        #region Properties

        public string PathFile { get; set; }
        #endregion

        public IEnumerable<MayoristaProveedorProducto> getProductosBy(int mayoristaProveedorId)
        {
            List<MayoristaProveedorProducto> productos = new List<MayoristaProveedorProducto>();
            // The path from PathFile goes straight into the connection string, so a missing file
            // fails at Open and yields an empty list.
            string excelConnection = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + PathFile
                + ";Extended Properties=Excel 12.0;";
            try
            {
                using (OleDbConnection connection = new OleDbConnection(excelConnection))
                {
                    connection.Open();
                    OleDbCommand command = new OleDbCommand("select * from [" + "Hoja1" + "$]", connection);
                    using (OleDbDataReader rows = command.ExecuteReader())
                    {
                        while (rows.Read())
                        {
                            MayoristaProveedorProducto producto = new MayoristaProveedorProducto();

                            // The expected layout is: column 0 article key, 1 list price, 2 to 7
                            // discounts one to six, 8 standard units and 9 supplier key. A row
                            // with fewer than ten columns makes rows[9] throw, which ends the read
                            // with the rows gathered so far.
                            string cveArt = string.Format("{0}", rows[0]);
                            string precioLista = string.Format("{0}", rows[1]);
                            string desc1 = string.Format("{0}", rows[2]);
                            string desc2 = string.Format("{0}", rows[3]);
                            string desc3 = string.Format("{0}", rows[4]);
                            string desc4 = string.Format("{0}", rows[5]);
                            string desc5 = string.Format("{0}", rows[6]);
                            string desc6 = string.Format("{0}", rows[7]);
                            string unidadesEstandar = string.Format("{0}", rows[8]);
                            string clvPrv = string.Format("{0}", rows[9]);

                            float precioLstFlt;
                            float d1Flt;
                            float d2Flt;
                            float d3Flt;
                            float d4Flt;
                            float d5Flt;
                            float d6Flt;

                            // Each failed parse leaves its field at 0, so an empty discount cell
                            // means no discount. For example, a list price of '120.5' with an
                            // empty first discount gives PrecioLista 120.5 and Descuento1 0.
                            float.TryParse(precioLista, out precioLstFlt);
                            float.TryParse(desc1, out d1Flt);
                            float.TryParse(desc2, out d2Flt);
                            float.TryParse(desc3, out d3Flt);
                            float.TryParse(desc4, out d4Flt);
                            float.TryParse(desc5, out d5Flt);
                            float.TryParse(desc6, out d6Flt);

                            producto.CveArt = cveArt;
                            producto.PrecioLista = precioLstFlt;
                            producto.Descuento1 = d1Flt;
                            producto.Descuento2 = d2Flt;
                            producto.Descuento3 = d3Flt;
                            producto.Descuento4 = d4Flt;
                            producto.Descuento5 = d5Flt;
                            producto.Descuento6 = d6Flt;
                            // UnidadesEstandar and CLVPRV stay as text and are empty for blank
                            // cells.
                            producto.UnidadesEstandar = unidadesEstandar;
                            producto.CLVPRV = clvPrv;

                            productos.Add(producto);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception is only logged, and whatever was collected is still returned.
                Console.WriteLine("Ex: {0}", exp);
            }

            return productos;
        }

        // The workbook is only read: save and deleteAllBy change nothing and always return false.
        public bool save(MayoristaProveedorProducto producto)
        {
            bool result = false;

            return result;
        }

        public bool deleteAllBy(int mayoristaId)
        {
            bool result = false;

            return result;
        }
    }
}
