using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Model.Abstract;
using Model.Entities;
using Model.Shared;

namespace Model.Concrete
{
    public class SqlDiaEntradaRepository : IDiaEntradaRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null connection is replaced by a new SqlConnectionDB, so callers may pass null.
        /// </summary>
        public SqlDiaEntradaRepository(ISqlConnectionDB connectionSql)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        public IEnumerable<DiaEntrada> getAll() { throw new NotImplementedException(); }
        
        /// <summary>
        /// Returns true only if every product saved. Once one product fails, &amp;&amp;
        /// short-circuits and later products are not saved. An empty product list returns true.
        /// </summary>
        public bool save(DiaEntrada entrada)
        {
            bool saveResult = true;
            foreach (DiaEntrada_Producto producto in entrada.Productos)
            {
                saveResult = saveResult && saveProducto(producto);
            }
            return saveResult;
        }

        /// <summary>
        /// Returns false instead of throwing; any exception is written to the console.
        /// </summary>
        public bool saveProducto(DiaEntrada_Producto producto)
        {
            bool success = false;
            try
            {
                string query = querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@NumeroSucursal", producto.NumeroSucursal));
                parameters.Add(new SqlParameter("@NumeroAlmacen", producto.NumeroAlmacen));
                // The day's products carry no date of their own, so the row takes the day it is saved.
                parameters.Add(new SqlParameter("@Fecha", DateTime.Now));
                parameters.Add(new SqlParameter("@CVE_ART", producto.CVE_ART));
                parameters.Add(new SqlParameter("@DESCR", producto.DESCR));
                parameters.Add(new SqlParameter("@UNI_MED", producto.UNI_MED));
                parameters.Add(new SqlParameter("@CVE_ESQIMPU", producto.CVE_ESQIMPU));
                parameters.Add(new SqlParameter("@CANT", producto.CANT));
                parameters.Add(new SqlParameter("@EXIST", producto.EXIST));

                // The rows-affected count must be at least 1 for the save to count as a success.
                int result = connectionSql.nonQuery(query, parameters);
                success = result >= 1;
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error: {0}", e));
            }
            return success;
        }

        /// <summary>
        /// The table name is resolved through FormatTableDatabase and formatted into the SQL text.
        /// </summary>
        private string querySave()
        {
            string query = "";

            string databaseSistemaErp = FormatTableDatabase.getTableErp("ENTR");

            // The column list and the VALUES list must stay in the same order with the same count,
            // nine each here.
            query += string.Format("INSERT INTO {0}", databaseSistemaErp);
            query += "(NumeroSucursal,NumeroAlmacen,Fecha,CVE_ART,DESCR,UNI_MED,CVE_ESQIMPU,CANT,EXIST)";
            query += "VALUES(@NumeroSucursal,@NumeroAlmacen,@Fecha,@CVE_ART,@DESCR,@UNI_MED,@CVE_ESQIMPU,@CANT,@EXIST)";

            return query;
        }
    }
}
