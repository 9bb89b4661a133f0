/*
 * Reads wholesaler products from an Excel workbook through the ACE OLE DB provider. The key and
 * price come from the first two columns of each row, and every product is tagged with the given
 * wholesaler id. PathFile must be set before calling, and the other repository operations change
 * nothing.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;

namespace Model.Concrete
{
    public class ExcelMayoristaProductoRepository : IMayoristaProductoRepository
    {
        #region Properties

        public string PathFile { get; set; }
        #endregion

        public IEnumerable<MayoristaProducto> getProductosBy(int mayoristaId)
        {
            List<MayoristaProducto> productos = new List<MayoristaProducto>();
            // PathFile goes into the connection string as is. A null or wrong path makes Open
            // fail, and the catch below then returns an empty list.
            string excelConnection = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + PathFile
                + ";Extended Properties=Excel 12.0;";
            try
            {
                using (OleDbConnection connection = new OleDbConnection(excelConnection))
                {
                    connection.Open();
                    // Only the sheet named Hoja1 is read, whatever other sheets the workbook has.
                    OleDbCommand command = new OleDbCommand("select * from [" + "Hoja1" + "$]", connection);
                    using (OleDbDataReader rows = command.ExecuteReader())
                    {
                        while (rows.Read())
                        {
                            MayoristaProducto producto = new MayoristaProducto();

                            // Columns are read by position, not by header. string.Format turns a
                            // DBNull cell into an empty string.
                            string cveArt     = string.Format("{0}", rows[0]);
                            string precio     = string.Format("{0}", rows[1]);
                            string desc       = "";

                            float precioFloat;
                            // A price that does not parse under the current culture, such as an
                            // empty cell, is left as 0.
                            float.TryParse(precio, out precioFloat);
                            
                            producto.CVE_ART = cveArt;
                            producto.DESCR = desc;
                            producto.PRECIO = precioFloat;
                            producto.MayoristaId = mayoristaId;

                            productos.Add(producto);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors are only written to the console, and the rows read before the failure are
                // still returned.
                Console.WriteLine("Ex: {0}", exp);
            }

            return productos;
        }

        // The workbook is only read: save, deleteAllBy, exist and update change or find nothing and
        // always return false.
        public bool save(MayoristaProducto producto)
        {
            bool result = false;

            return result;
        }

        public bool deleteAllBy(int mayoristaId)
        {
            bool result = false;

            return result;
        }

        public bool exist(MayoristaProducto producto)
        {
            bool result = false;

            return result;
        }

        public bool update(MayoristaProducto producto)
        {
            bool result = false;

            return result;
        }
    }
}
