/*
 * Stores and reads observation texts in the OBS_DOCC table, keyed by CVE_OBS, through the
 * connection chosen in the constructor. save inserts a key and text pair. getBy reads back the
 * first row with a given key into a new Observacion.
 */
using Model.Abstract;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Entities;
using Model.Shared;
using Model.Helpers;
using Model.Concrete;

namespace Model.Concrete
{
    public class SqlObservacionCompraRepository : IObservacionCompraRepository
    {
        private ISqlConnectionDB connectionSql;
        /// <summary>
        /// A null or omitted connection is replaced by a new SqlConnectionDB.
        /// </summary>
        public SqlObservacionCompraRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) { connectionSql = new SqlConnectionDB(); }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns false without touching the database when observacion is null or its Content is
        /// null or empty. The insert is not wrapped in try/catch, so a failing statement throws to
        /// the caller instead of returning false.
        /// </summary>
        public bool save(Observacion observacion)
        {
            bool operation = false;
            if (!string.IsNullOrEmpty(observacion?.Content))
            {
                int affected = 0;
                string query = getInsertQuery();

                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_OBS", observacion.Clave));
                parameters.Add(new SqlParameter("@STR_OBS", observacion.Content));

                affected = connectionSql.nonQuery(query, parameters);
                operation = (affected >= 1);
            }
            return operation;
        }

        /// <summary>
        /// Returns null when no row has that CVE_OBS or when the query throws, because observacion
        /// is created only inside the reader callback; callers must check for null.
        /// </summary>
        public Observacion getBy(int idObservacion)
        {
            Observacion observacion = null;
            try
            {
                
                string query = queryGetBy();


                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_OBS", idObservacion));


                connectionSql.query(query, dataReader =>
                {
                    observacion = new Observacion();
                    observacion.Clave = dataReader.parseToInt("CVE_OBS", 0);
                    observacion.Content = dataReader.parseToString("STR_OBS");

                }, parameters);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error: {0}", ex);
            }
            return observacion;
        }

        private string getInsertQuery()
        {

            string table = FormatTableDatabase.getTableSae("OBS_DOCC");
            string query = "";

            query += string.Format("INSERT INTO {0}(CVE_OBS, STR_OBS)", table);
            query += "VALUES(@CVE_OBS, @STR_OBS);";
            return query;
        }

        private string queryGetBy()
        {
            string table = FormatTableDatabase.getTableSae("OBS_DOCC");
            string query = "";

            // TOP 1 limits the result to a single row even if several rows share the key.
            query += string.Format("SELECT TOP 1 * FROM {0} ", table);
            query += "WHERE CVE_OBS=@CVE_OBS";
            return query;
        }

    }
}
