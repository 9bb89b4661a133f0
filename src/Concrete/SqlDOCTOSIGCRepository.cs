/*
 * Reads and inserts rows of the DOCTOSIGC table, whose name comes from
 * FormatTableDatabase.getTableSae. The two lookups differ only in the key column they match,
 * CVE_DOC or CVE_DOC_E, and both also filter on TIP_DOC and TIP_DOC_E. Each one takes its SQL from
 * a private query method, binds trimmed arguments as parameters and turns every returned row into
 * a new DOCTOSIGC through MyHelpers. Save binds all eight fields and reports success from the
 * affected-row count. All database access goes through the one ISqlConnectionDB the instance
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.Concrete
{
    public class SqlDOCTOSIGCRepository : IDOCTOSIGCRepository
    {
        /// <summary>
        /// Used by both lookups and by Save, and assigned only in the constructor.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null or omitted argument falls back to a new SqlConnectionDB, so the field is never
        /// null after construction and tests can pass in a substitute.
        /// </summary>
        public SqlDOCTOSIGCRepository (ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
                connectionSql = new SqlConnectionDB();
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Matches rows whose CVE_DOC_E equals cve_doc. The stored value is left-trimmed in SQL and
        /// the argument is trimmed on both sides here, so a stored '  10' matches an argument ' 10
        /// '. Returns an empty list when nothing matches. A null argument throws at Trim before any
        /// query runs.
        /// </summary>
        public IEnumerable<DOCTOSIGC> getDoctosEBy(string cve_doc, string tipDoc, string tipDocE)
        {

            List<DOCTOSIGC> doctos = new List<DOCTOSIGC>();

            string query = queryGetDoctosE();

            List<IDataParameter> parametros = new List<IDataParameter>();
            parametros.Add(new SqlParameter("@CVE_DOC_E", cve_doc.Trim()));
            parametros.Add(new SqlParameter("@TIP_DOC", tipDoc.Trim()));
            parametros.Add(new SqlParameter("@TIP_DOC_E", tipDocE.Trim()));

            // Writes the SQL text and the untrimmed arguments to the console before the query
            // runs.
            Console.WriteLine(query);
            Console.WriteLine(cve_doc);
            Console.WriteLine(tipDoc);
            Console.WriteLine(tipDocE);

            // The callback runs once per returned row and adds a fresh DOCTOSIGC for each one. The
            // numeric helpers are given 0 as their fallback value.
            connectionSql.query(query, dataReader =>
            {
                DOCTOSIGC docto = new DOCTOSIGC();
                docto.TIP_DOC = MyHelpers.parseToString(dataReader, "TIP_DOC");
                docto.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                docto.ANT_SIG = MyHelpers.parseToString(dataReader, "ANT_SIG");
                docto.TIP_DOC_E = MyHelpers.parseToString(dataReader, "TIP_DOC_E");
                docto.CVE_DOC_E = MyHelpers.parseToString(dataReader, "CVE_DOC_E");
                docto.PARTIDA = MyHelpers.parseToInt(dataReader, "PARTIDA", 0);
                docto.PART_E = MyHelpers.parseToInt(dataReader, "PART_E", 0);
                docto.CANT_E = MyHelpers.parseToFloat(dataReader, "CANT_E", 0);
                doctos.Add( docto);
            },parametros);

            return doctos;
        }
        public IEnumerable<DOCTOSIGC> getDoctosBy(string cve_doc, string tipDoc, string tipDocE)
        {

            List<DOCTOSIGC> doctos = new List<DOCTOSIGC>();

            string query = queryGetDoctos();

            List<IDataParameter> parametros = new List<IDataParameter>();
            parametros.Add(new SqlParameter("@CVE_DOC", cve_doc.Trim()));
            parametros.Add(new SqlParameter("@TIP_DOC", tipDoc.Trim()));
            parametros.Add(new SqlParameter("@TIP_DOC_E", tipDocE.Trim()));
            connectionSql.query(query, dataReader =>
            {
                DOCTOSIGC docto = new DOCTOSIGC();
                docto.TIP_DOC = MyHelpers.parseToString(dataReader, "TIP_DOC");
                docto.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                docto.ANT_SIG = MyHelpers.parseToString(dataReader, "ANT_SIG");
                docto.TIP_DOC_E = MyHelpers.parseToString(dataReader, "TIP_DOC_E");
                docto.CVE_DOC_E = MyHelpers.parseToString(dataReader, "CVE_DOC_E");
                docto.PARTIDA = MyHelpers.parseToInt(dataReader, "PARTIDA", 0);
                docto.PART_E = MyHelpers.parseToInt(dataReader, "PART_E", 0);
                docto.CANT_E = MyHelpers.parseToFloat(dataReader, "CANT_E", 0);
                doctos.Add(docto);
            }, parametros);

            return doctos;
        }

        /// <summary>
        /// Returns true when the insert affected at least one row. Any exception, including one
        /// raised by the connection, is written to the console and becomes false, so callers only
        /// see the boolean.
        /// </summary>
        public bool Save(DOCTOSIGC docto)
        {
            bool isSave = false;
            try
            {
                string query = querySave();
                List<IDataParameter> parametros = new List<IDataParameter>();
                parametros.Add(new SqlParameter("@TIP_DOC", docto.TIP_DOC));
                parametros.Add(new SqlParameter("@CVE_DOC", docto.CVE_DOC));
                parametros.Add(new SqlParameter("@ANT_SIG", docto.ANT_SIG));
                parametros.Add(new SqlParameter("@TIP_DOC_E", docto.TIP_DOC_E));
                parametros.Add(new SqlParameter("@CVE_DOC_E", docto.CVE_DOC_E));
                parametros.Add(new SqlParameter("@PARTIDA", docto.PARTIDA));
                parametros.Add(new SqlParameter("@PART_E", docto.PART_E));
                parametros.Add(new SqlParameter("@CANT_E", docto.CANT_E));
                int affectedRows = connectionSql.nonQuery(query, parametros);
                isSave =  affectedRows >= 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
            }
            return isSave;
        }

        /// <summary>
        /// The column list and the parameter list are in the same order. The table name is the only
        /// formatted part, and every value goes through a parameter.
        /// </summary>
        private string querySave()
        {
            string query = "";
            string tabla = FormatTableDatabase.getTableSae("DOCTOSIGC");
            query += String.Format("INSERT INTO {0}", tabla);
            query += "(TIP_DOC,CVE_DOC,ANT_SIG,TIP_DOC_E,CVE_DOC_E,PARTIDA,PART_E,CANT_E)";
            query += "VALUES";
            query += "(@TIP_DOC,@CVE_DOC,@ANT_SIG,@TIP_DOC_E,@CVE_DOC_E,@PARTIDA,@PART_E,@CANT_E)";
            return query;
        }

        /// <summary>
        /// Only the stored CVE_DOC is left-trimmed. TIP_DOC and TIP_DOC_E are compared as stored
        /// against the arguments the caller has already trimmed.
        /// </summary>
        private string queryGetDoctos()
        {
            string tabla = FormatTableDatabase.getTableSae("DOCTOSIGC");
            string query = "";
            query = String.Format("SELECT * FROM {0} WHERE LTRIM(CVE_DOC)=@CVE_DOC AND TIP_DOC=@TIP_DOC AND TIP_DOC_E=@TIP_DOC_E",tabla);
            return query;
        }

        /// <summary>
        /// Same shape as queryGetDoctos, but the trimmed key column is CVE_DOC_E.
        /// </summary>
        private string queryGetDoctosE()
        {
            string tabla = FormatTableDatabase.getTableSae("DOCTOSIGC");
            string query = "";
            query = String.Format("SELECT * FROM {0} WHERE LTRIM(CVE_DOC_E)=@CVE_DOC_E AND TIP_DOC=@TIP_DOC AND TIP_DOC_E=@TIP_DOC_E", tabla);
            return query;
        }
    }
}
