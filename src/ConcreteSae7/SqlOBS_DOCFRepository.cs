/*
 * Reads and inserts OBS_DOCF rows keyed by CVE_OBS through an injected or default
 * ISqlConnectionDB. Each method takes its SQL from a private builder that resolves the table name
 * via FormatTableDatabase.getTableSae and binds values as parameters. Both methods catch any
 * exception, print it and return null or false.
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
    public class SqlOBS_DOCFRepository : IOBS_DOCFRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null or omitted argument is replaced by a new SqlConnectionDB.
        /// </summary>
        public SqlOBS_DOCFRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }
        /// <summary>
        /// Returns null when no row came back or the query threw. The key is bound as an int, but
        /// CVE_OBS is read back as a string.
        /// </summary>
        public OBS_DOCF getBy(int id)
        {
            OBS_DOCF observacion = null;
            try
            {

                var query = queryGetBy();
                List<IDataParameter> sqlParameters = new List<IDataParameter>();
                sqlParameters.Add(new SqlParameter("@CVE_OBS", id));
                connectionSql.query(query, (dataReader) =>
                {
                    observacion = new OBS_DOCF();
                    observacion.CVE_OBS = Helpers.MyHelpers.parseToString(dataReader, "CVE_OBS");
                    observacion.STR_OBS = Helpers.MyHelpers.parseToString(dataReader, "STR_OBS");
                }, sqlParameters);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return observacion;
        }


        /// <summary>
        /// Returns true when at least one row was inserted, false on zero rows or any exception.
        /// </summary>
        public bool Save(OBS_DOCF observacion)
        {
            var result = false;
            try
            {
                var query = querySave();
                List<IDataParameter> sqlParameters = new List<IDataParameter>();
                sqlParameters.Add(new SqlParameter("@CVE_OBS", observacion.CVE_OBS));
                sqlParameters.Add(new SqlParameter("@STR_OBS", observacion.STR_OBS));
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
            var tableName = FormatTableDatabase.getTableSae("OBS_DOCF");
            var query = "";
            // Parameters bind by name, so the order in which Save adds them does not matter.
            query += String.Format("INSERT INTO {0}(CVE_OBS,STR_OBS) ", tableName);
            query += "VALUES(@CVE_OBS,@STR_OBS)";
            return query;
        }


        private String queryGetBy()
        {
            var tableName = FormatTableDatabase.getTableSae("OBS_DOCF");
            var query = "";
            // The trailing space keeps the appended WHERE clause apart from the table name.
            query += String.Format("SELECT TOP 1 * FROM {0} ", tableName);
            query += "WHERE CVE_OBS=@CVE_OBS";
            return query;
        }


    }
}
