/*
 * Records a document key in the COMPO_CLIB table. Save sends one INSERT carrying CLAVE_DOC through
 * the injected or default ISqlConnectionDB. It returns true when a row was added, and false, after
 * printing the error, when the insert affects nothing or throws.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Model.ConcreteSae7
{
    public class SqlCOMPO_CLIBRepository : ICOMPO_CLIBRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlCOMPO_CLIBRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// A null compoClib throws inside the try, so the method returns false instead of passing
        /// the exception on.
        /// </summary>
        public bool Save(COMPO_CLIB compoClib)
        {
            bool result = false;
            try
            {
                string query = querySave();
                List<System.Data.IDataParameter> parameters = new List<System.Data.IDataParameter>()
                {
                    new SqlParameter("@CLAVE_DOC", compoClib.CLAVE_DOC)
                };
                var response = connectionSql.nonQuery(query, parameters);
                result = response >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return result;
        }

        private string querySave()
        {
            string sql = "";
            string tableORDENC = Concrete.FormatTableDatabase.getTableSae("COMPO_CLIB");
            sql += string.Format("INSERT INTO {0}(CLAVE_DOC)", tableORDENC);
            // VALUES follows the closing parenthesis of the column list directly, with no space
            // between them.
            sql += "VALUES(@CLAVE_DOC)";
            return sql;
        }
    }
}
