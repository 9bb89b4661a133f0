/*
 * Inserts an observation text and its key into the OMINVE table, whose full name comes from
 * FormatTableDatabase.getTableSae. Save returns true when the insert affected a row. On any
 * exception it prints the error to the console and returns false.
 */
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
    public class SqlOMINVERepository : IOMINVERepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// When no connection is passed, or null is passed, a new SqlConnectionDB is created.
        /// </summary>
        public SqlOMINVERepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) { connectionSql = new SqlConnectionDB(); }
            this.connectionSql = connectionSql;
        }

        public bool Save(OMINVE ominve) {
            bool operacion = false;
            try
            {
                string query = querySave();
                
                List<IDataParameter> parameters = new List<IDataParameter>();
                
                parameters.Add(new SqlParameter("@STR_OBS", ominve.STR_OBS));
                parameters.Add(new SqlParameter("@CVE_OBS", ominve.CVE_OBS));

                int affected = connectionSql.nonQuery(query, parameters);
                operacion = (affected >= 1);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error: {0}", ex);
            }
            return operacion;
        }

        /// <summary>
        /// The column list puts STR_OBS before CVE_OBS, and the VALUES list keeps that same order,
        /// because SQL pairs the two lists by position.
        /// </summary>
        private string querySave()
        {
            string query = "";
            string tableSae = FormatTableDatabase.getTableSae("OMINVE");
            query += string.Format("INSERT INTO {0}", tableSae);
            query += "(STR_OBS,CVE_OBS)";
            query += "VALUES";
            query += "(@STR_OBS,@CVE_OBS)";
            return query;
        }
    }
}
