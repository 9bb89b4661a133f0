using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    /// <summary>
    /// Look-ups shared by the tables keyed like SAE (CLIE, PROV, CATALOGO_PROVEEDORES): keys are
    /// compared with leading spaces trimmed on both sides. getTable names the table on each call.
    /// </summary>
    public abstract class SqlClaveSaeRepository
    {
        protected ISqlConnectionDB connectionSql;

        protected SqlClaveSaeRepository(ISqlConnectionDB connectionSql)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        protected abstract string getTable();

        protected bool existsClave(string clave)
        {
            int count = 0;
            string query = string.Format("SELECT COUNT(*) AS count FROM {0} WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)", getTable());

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CLAVE", clave ?? "")
            };

            connectionSql.query(query, (dataReader) =>
            {
                count = dataReader.parseToInt("count");
            }, parameters);

            return count > 0;
        }

        /// <summary>
        /// field is a column name and goes into the SQL text (bracketed); value is a parameter.
        /// </summary>
        protected bool existsValueInField(string field, string value)
        {
            int count = 0;
            string query = string.Format("SELECT COUNT(*) AS count FROM {0} WHERE [{1}] = @VALUE", getTable(), field.Replace("]", "]]"));

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@VALUE", value ?? "")
            };

            connectionSql.query(query, (dataReader) =>
            {
                count = dataReader.parseToInt("count");
            }, parameters);

            return count > 0;
        }

        /// <summary>
        /// Highest key that is a number once trimmed; 0 when there is none. Keys that are not
        /// numbers are skipped.
        /// </summary>
        protected int lastNumericClave()
        {
            int last = 0;
            string query = string.Format("SELECT CLAVE FROM {0}", getTable());

            connectionSql.query(query, (dataReader) =>
            {
                int clave;
                if (int.TryParse(dataReader.parseToString("CLAVE").Trim(), out clave) && clave > last)
                {
                    last = clave;
                }
            }, null);

            return last;
        }
    }
}
