/*
 * Reads, checks and writes MULT rows, each keyed by an article code and a warehouse number. Each
 * public method gets its SQL from one of the query* builders, which resolve the table name through
 * FormatTableDatabase.getTableSae and leave every value as an @-parameter, then passes SQL and
 * parameters to the shared ISqlConnectionDB. Reads use its query method with a per-row callback
 * that fills a local variable. Writes use nonQuery and turn the affected row count into a bool.
 * save and update catch exceptions and print them, while getBy and existArticuloEnAlmacen let them
 * reach the caller.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.ConcreteSae7
{
    public class SqlMULTRepository : IMULTRepository
    {
        private ISqlConnectionDB connectionDb;

        /// <summary>
        /// A null or omitted argument is replaced by a new SqlConnectionDB, so connectionDb is
        /// never null after construction.
        /// </summary>
        public SqlMULTRepository(ISqlConnectionDB connectionDb = null)
        {
            if (connectionDb == null)
            {
                connectionDb = new SqlConnectionDB();
            }
            this.connectionDb = connectionDb;
        }


        /// <summary>
        /// mult is only assigned inside the reader callback, so when connectionDb.query delivers no
        /// row the method returns null. The TOP 1 in queryGetBy limits the result to one row.
        /// Columns are read by name, so the SELECT * must keep returning these ten columns.
        /// </summary>
        public MULT getBy(string cveArticulo, int cveAlmacen)
        {
            MULT mult = null;
            string query = queryGetBy();
            List<IDataParameter> sqlParameters = new List<IDataParameter>();
            sqlParameters.Add(new SqlParameter("@CVE_ART",cveArticulo));
            sqlParameters.Add(new SqlParameter("@CVE_ALM", cveAlmacen));
            connectionDb.query(query, (dataReader) =>
            {
                mult = new MULT();
                mult.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
                mult.CVE_ALM = MyHelpers.parseToInt(dataReader, "CVE_ALM");
                mult.STATUS = MyHelpers.parseToString(dataReader, "STATUS");
                mult.CTRL_ALM = MyHelpers.parseToString(dataReader, "CTRL_ALM");
                mult.EXIST = MyHelpers.parseToFloat(dataReader, "EXIST");
                mult.STOCK_MIN = MyHelpers.parseToFloat(dataReader, "STOCK_MIN");
                mult.STOCK_MAX = MyHelpers.parseToFloat(dataReader, "STOCK_MAX");
                mult.COMP_X_REC = MyHelpers.parseToFloat(dataReader, "COMP_X_REC");
                mult.UUID = MyHelpers.parseToString(dataReader, "UUID");
                mult.VERSION_SINC = MyHelpers.parseToDate(dataReader, "VERSION_SINC");
            }, sqlParameters);

            return mult;
        }


        /// <summary>
        /// The SQL yields a single COUNT column. A value of 1 or more gives true; 0, or no callback
        /// at all, leaves false.
        /// </summary>
        public bool existArticuloEnAlmacen(string cveArticulo, int cveAlmacen)
        {
            var exist = false;
            var query = queryExist();
            List<IDataParameter> sqlParameters = new List<IDataParameter>();
            sqlParameters.Add(new SqlParameter("@CVE_ART",cveArticulo));
            sqlParameters.Add(new SqlParameter("@CVE_ALM",cveAlmacen));
            connectionDb.query(query, (dataReader) =>
            {
                var count = MyHelpers.parseToInt(dataReader, "COUNT");
                exist = (count >= 1);
            }, sqlParameters);
            return exist;
        }


        /// <summary>
        /// Inserts one full row and returns true when at least one row was affected, false on zero
        /// rows or any exception.
        /// </summary>
        public bool save(MULT mult)
        {
            var result = false;
            try
            {
                var query = querySave();
                List<IDataParameter> sqlParameters = new List<IDataParameter>();
                sqlParameters.Add(new SqlParameter("@CVE_ART",mult.CVE_ART));
                sqlParameters.Add(new SqlParameter("@CVE_ALM",mult.CVE_ALM));
                sqlParameters.Add(new SqlParameter("@STATUS",mult.STATUS));
                sqlParameters.Add(new SqlParameter("@CTRL_ALM",mult.CTRL_ALM));
                sqlParameters.Add(new SqlParameter("@EXIST",mult.EXIST));
                sqlParameters.Add(new SqlParameter("@STOCK_MIN",mult.STOCK_MIN));
                sqlParameters.Add(new SqlParameter("@STOCK_MAX", mult.STOCK_MAX));
                sqlParameters.Add(new SqlParameter("@COMP_X_REC", mult.COMP_X_REC));
                // A SqlParameter holding plain null counts as not supplied and makes the command
                // fail, so null UUID and VERSION_SINC values become DBNull.Value to store SQL
                // NULL.
                sqlParameters.Add(new SqlParameter("@UUID", mult.UUID ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@VERSION_SINC", mult.VERSION_SINC ?? (object)DBNull.Value));
                var rowsAffect = connectionDb.nonQuery(query, sqlParameters);
                result = (rowsAffect >= 1);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return result;
        }



        /// <summary>
        /// Only rewrites the row matched by CVE_ART and CVE_ALM, so a pair that is not in the table
        /// gives false and nothing is inserted.
        /// </summary>
        public bool update(MULT mult)
        {
            var result = false;
            try
            {
                var query = queryUpdate();
                List<IDataParameter> sqlParameters = new List<IDataParameter>();
                sqlParameters.Add(new SqlParameter("@CVE_ART", mult.CVE_ART));
                sqlParameters.Add(new SqlParameter("@CVE_ALM", mult.CVE_ALM));
                sqlParameters.Add(new SqlParameter("@STATUS", mult.STATUS));
                sqlParameters.Add(new SqlParameter("@CTRL_ALM", mult.CTRL_ALM));
                sqlParameters.Add(new SqlParameter("@EXIST", mult.EXIST));
                sqlParameters.Add(new SqlParameter("@STOCK_MIN", mult.STOCK_MIN));
                sqlParameters.Add(new SqlParameter("@STOCK_MAX", mult.STOCK_MAX));
                sqlParameters.Add(new SqlParameter("@COMP_X_REC", mult.COMP_X_REC));
                sqlParameters.Add(new SqlParameter("@UUID", mult.UUID ?? (object)DBNull.Value));
                var rowsAffect = connectionDb.nonQuery(query, sqlParameters);
                result = (rowsAffect >= 1);
            }
            catch (Exception ex)
            {
                result = false;
                Console.WriteLine("Error al actualizar tabla mult: " + ex);
            }
            return result;
        }


  
        /// <summary>
        /// Parameters bind by name, so the order of this column list, matched one for one by the
        /// VALUES list, decides where each value lands, not the order in which save adds them.
        /// </summary>
        public string querySave()
        {
            var query = "";
            var tableName = FormatTableDatabase.getTableSae("MULT");
            query += string.Format("INSERT INTO {0}(CVE_ART,CVE_ALM,STATUS,CTRL_ALM,EXIST,STOCK_MIN,STOCK_MAX,COMP_X_REC,UUID,VERSION_SINC) ",tableName);
            query += "VALUES(@CVE_ART,@CVE_ALM,@STATUS,@CTRL_ALM,@EXIST,@STOCK_MIN,@STOCK_MAX,@COMP_X_REC,@UUID,@VERSION_SINC)";
            return query;
        }


        /// <summary>
        /// Only the status, control and stock columns are set. The key columns serve only in the
        /// WHERE clause. The fragments are joined with no separator, so the trailing comma and the
        /// leading space before WHERE keep the SQL valid.
        /// </summary>
        public string queryUpdate()
        {
            var query = "";
            var tableName = FormatTableDatabase.getTableSae("MULT");
            query += string.Format("UPDATE {0} SET STATUS=@STATUS,CTRL_ALM=@CTRL_ALM,EXIST=@EXIST,STOCK_MIN=@STOCK_MIN,",tableName);
            query += "STOCK_MAX=@STOCK_MAX,COMP_X_REC=@COMP_X_REC";
            query += " WHERE CVE_ART=@CVE_ART AND CVE_ALM=@CVE_ALM";
            return query;
        }


        public string queryExist()
        {
            var query = "";
            var tableName = FormatTableDatabase.getTableSae("MULT");
            // COUNT(*) always yields exactly one row. The alias COUNT is the name
            // existArticuloEnAlmacen reads.
            query += String.Format("SELECT TOP 1 COUNT(*) AS COUNT FROM {0} WHERE CVE_ART=@CVE_ART AND CVE_ALM=@CVE_ALM",tableName);
            return query;
        }


        public string queryGetBy()
        {
            var query = "";
            var tableName = FormatTableDatabase.getTableSae("MULT");
            query += String.Format("SELECT TOP 1 * FROM {0} WHERE CVE_ART=@CVE_ART AND CVE_ALM=@CVE_ALM", tableName);
            return query;
        }
    }
}
