/*
 * Inserts a single row holding only CLAVE_DOC into the table FormatTableDatabase.getTableSae
 * resolves for "COMPC_CLIB", through the ISqlConnectionDB given to the constructor or a new
 * SqlConnectionDB when none is given.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.ConcreteSae7
{
    public class SqlCOMPC_CLIBRepository : ICOMPC_CLIBRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlCOMPC_CLIBRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }


        /// <summary>
        /// Returns true when nonQuery reports at least one; any exception, including a null
        /// compcClib, is printed to the console and gives false.
        /// </summary>
        public bool Save(COMPC_CLIB compcClib)
        {
            bool status = false;
            try
            {
                string query = querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CLAVE_DOC", compcClib.CLAVE_DOC));
                int idTransaction = connectionSql.nonQuery(query, parameters);
                status = idTransaction >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return status;
        }

        private string querySave()
        {
            string query = "";
            string compcClib = FormatTableDatabase.getTableSae("COMPC_CLIB");
            // Only CLAVE_DOC is listed, so every other column of the table is left for the
            // database to fill.
            query += string.Format("INSERT INTO {0}(CLAVE_DOC)", compcClib);
            query += "VALUES(@CLAVE_DOC)";
            return query;
        }
    }
}
