/*
 * Inserts one row into the PAR_COMPO_CLIB table, holding a document key and a line number, through
 * an injected or default ISqlConnectionDB. It reports true only when at least one row was
 * affected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Entities;
using Model.Abstract;
using Model.Helpers;
using FirebirdSql.Data.FirebirdClient;
using Model.Shared;
using Model.Concrete;

namespace Model.ConcreteSae7
{
    public class SqlPAR_COMPO_CLIBRepository : IPAR_COMPO_CLIBRepository
    {
        ISqlConnectionDB connectionSql;

        public SqlPAR_COMPO_CLIBRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) connectionSql = new SqlConnectionDB();
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Any exception, such as a database error, is printed to the console and becomes false
        /// rather than reaching the caller.
        /// </summary>
        public bool save(PAR_COMPO_CLIB parClib)
        {
            bool result = false;
            try
            {
                string query = querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CLAVE_DOC", parClib.CLAVE_DOC));
                parameters.Add(new SqlParameter("@NUM_PART", parClib.NUM_PART));
                int rowsAfetected = connectionSql.nonQuery(query,parameters);
                result = rowsAfetected >= 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}",e);
            }
            return result;
        }


        /// <summary>
        /// The two placeholders must match the parameter names that save adds; the table name comes
        /// from FormatTableDatabase.
        /// </summary>
        private string querySave()
        {
            string query = "";
            string table = FormatTableDatabase.getTableSae("PAR_COMPO_CLIB");
            query += String.Format("INSERT INTO {0}(CLAVE_DOC,NUM_PART)", table);
            query += "VALUES(@CLAVE_DOC,@NUM_PART)";
            return query;
        }


    }
}
