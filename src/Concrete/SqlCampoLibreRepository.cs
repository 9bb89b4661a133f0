/*
 * Inserts a row holding only a document key into one of two SAE free-field tables: save writes to
 * COMPO_CLIB and saveAsCompra writes to COMPC_CLIB. Both go through saveCLib, which builds the
 * INSERT for the chosen table and runs it on the connection held by the instance.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlCampoLibreRepository : ICampoLibreRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// When no connection is given a new SqlConnectionDB is created, so callers may supply
        /// another ISqlConnectionDB implementation instead.
        /// </summary>
        public SqlCampoLibreRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        public bool save(CampoLibre campoLibre)
        {
            bool resul = saveCLib(campoLibre, "COMPO_CLIB");
            return resul;
        }

        public bool saveAsCompra(CampoLibre campoLibre)
        {
            bool resul = saveCLib(campoLibre, "COMPC_CLIB");
            return resul;
        }

        /// <summary>
        /// The table name is the unformatted base name; getSqlQuery resolves it through
        /// FormatTableDatabase.getTableSae.
        /// </summary>
        private bool saveCLib(CampoLibre campoLibre, string tablaCLib) {
            bool result = false;

            string sql = getSqlQuery(campoLibre, tablaCLib);

            List<IDataParameter> parameters = new List<IDataParameter>();
            // A null Clave is sent as an empty string, so the insert still runs with an empty key.
            parameters.Add(new SqlParameter("@CLAVE_DOC", (object)campoLibre.Clave ?? string.Empty));

            int inserts = connectionSql.nonQuery(sql, parameters);

            // Success means nonQuery reported at least one affected row.
            result = inserts >= 1;
            return result;
        }

        private string getSqlQuery(CampoLibre campoLibre, string tablaCLib) {
            string table = FormatTableDatabase.getTableSae(tablaCLib);

            string sql = string.Format(@"INSERT INTO {0}(CLAVE_DOC)VALUES(@CLAVE_DOC)", table);
            return sql;
        }
    }
}
