/*
 * Saves a day's outgoing products by inserting one row per product into the table that getTableErp
 * gives for "sALI". The work goes through an injectable ISqlConnectionDB. save loops over the
 * products and calls saveProducto, which takes the INSERT from querySave and binds each product
 * field as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Model.Abstract;
using Model.Entities;
using Model.Shared;

namespace Model.Concrete
{
    public class SqlDiaSalidaRepository : IDiaSalidaRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null connection is replaced by a new SqlConnectionDB, so callers may pass null for the
        /// default or supply another ISqlConnectionDB implementation.
        /// </summary>
        public SqlDiaSalidaRepository(ISqlConnectionDB connectionSql)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        public IEnumerable<DiaSalida> getAll() { throw new NotImplementedException(); }
        
        /// <summary>
        /// Returns true only if every product saved. Once one product fails, &amp;&amp;
        /// short-circuits and later products are not saved. An empty product list returns true.
        /// </summary>
        public bool save(DiaSalida salida)
        {
            bool saveResult = true;
            foreach (DiaSalida_Producto producto in salida.Productos)
            {
                saveResult = saveResult && saveProducto(producto);
            }
            return saveResult;
        }

        /// <summary>
        /// Returns false on any exception, which is written to the console, or when no row is
        /// reported affected. save treats that false as the signal to stop saving.
        /// </summary>
        public bool saveProducto(DiaSalida_Producto producto)
        {
            bool success = false;
            try
            {
                string query = querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();
                // Unlike the entries repository, no @Fecha is bound here, and the INSERT lists no
                // date column.
                parameters.Add(new SqlParameter("@NumeroSucursal", producto.NumeroSucursal));
                parameters.Add(new SqlParameter("@NumeroAlmacen", producto.NumeroAlmacen));
                parameters.Add(new SqlParameter("@CVE_ART", producto.CVE_ART));
                parameters.Add(new SqlParameter("@DESCR", producto.DESCR));
                parameters.Add(new SqlParameter("@UNI_MED", producto.UNI_MED));
                parameters.Add(new SqlParameter("@CVE_ESQIMPU", producto.CVE_ESQIMPU));
                parameters.Add(new SqlParameter("@CANT", producto.CANT));
                parameters.Add(new SqlParameter("@EXIST", producto.EXIST));

                int result = connectionSql.nonQuery(query, parameters);
                success = result >= 1;
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error: {0}", e));
            }
            return success;
        }

        private string querySave()
        {
            string query = "";

            string databaseSistemaErp = FormatTableDatabase.getTableErp("sALI");

            query += string.Format("INSERT INTO {0}", databaseSistemaErp);
            // Eight columns are matched by position to eight placeholders, and each placeholder
            // needs a parameter added in saveProducto.
            query += "(NumeroSucursal,NumeroAlmacen,CVE_ART,DESCR,UNI_MED,CVE_ESQIMPU,CANT,EXIST)";
            query += "VALUES(@NumeroSucursal,@NumeroAlmacen,@CVE_ART,@DESCR,@UNI_MED,@CVE_ESQIMPU,@CANT,@EXIST)";

            return query;
        }
    }
}
