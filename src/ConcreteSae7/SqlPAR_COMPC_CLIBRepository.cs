/*
 * Inserts PAR_COMPC_CLIB rows holding CLAVE_DOC and NUM_PART through an injected or default
 * ISqlConnectionDB. save takes its SQL from querySave, binds both values as parameters and turns
 * the affected row count into a bool.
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
    public class SqlPAR_COMPC_CLIBRepository : IPAR_COMPC_CLIBRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null or omitted argument is replaced by a new SqlConnectionDB.
        /// </summary>
        public SqlPAR_COMPC_CLIBRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql =new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }



        /// <summary>
        /// Returns true when at least one row was inserted. Zero rows, or an exception printed to
        /// the console and not rethrown, gives false.
        /// </summary>
        public bool save(PAR_COMPC_CLIB parClib)
        {
            var result = false;
            try
            {
                var query = querySave();
                List<IDataParameter> sqlParameters = new List<IDataParameter>();
                sqlParameters.Add(new SqlParameter("@CLAVE_DOC", parClib.CLAVE_DOC));
                sqlParameters.Add(new SqlParameter("@NUM_PART", parClib.NUM_PART));
                var rowsAffect = connectionSql.nonQuery(query, sqlParameters);
                result = (rowsAffect >= 1);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return result;
        }





        private String querySave()
        {
            var query = "";
            var tableName = FormatTableDatabase.getTableSae("PAR_COMPC_CLIB");
            // SQL Server accepts the closing parenthesis joined directly to VALUES.
            query += string.Format("INSERT INTO {0}(CLAVE_DOC,NUM_PART)", tableName);
            query += "VALUES(@CLAVE_DOC,@NUM_PART)";
            return query;
        }
    }
}
