/*
 * Reads and inserts rows of the DOCTOSIGF table through an ISqlConnectionDB, with the table name
 * from FormatTableDatabase.getTableSae. getDoctosBy looks rows up by CVE_DOC and getDoctosEBy by
 * CVE_DOC_E. Both lookups also filter on TIP_DOC and TIP_DOC_E and map each returned row onto a
 * new DOCTOSIGF. save binds one entity to the INSERT from querySave, catches any exception, prints
 * it and returns false.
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
    public class SqlDOCTOSIGFRepository : IDOCTOSIGFRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null or omitted connection is replaced by a new SqlConnectionDB.
        /// </summary>
        public SqlDOCTOSIGFRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Finds rows whose CVE_DOC_E matches cve_doc. All three arguments are trimmed first, so a
        /// null argument throws before any query runs, and no match gives an empty list. Unlike
        /// save, this method does not catch database errors.
        /// </summary>
        public IEnumerable<DOCTOSIGF> getDoctosEBy(string cve_doc, string tipDoc, string tipDocE)
        {
            List < DOCTOSIGF > doctos = new List<DOCTOSIGF>();
            string query = queryGetDoctosE();

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC_E", cve_doc.Trim()));
            parameters.Add(new SqlParameter("@TIP_DOC", tipDoc.Trim()));
            parameters.Add(new SqlParameter("@TIP_DOC_E", tipDocE.Trim()));

            // Each run of the callback builds one entity and appends it; the numeric columns fall
            // back to 0.
            connectionSql.query(query, (dataReader) =>
            {
                DOCTOSIGF docto = new DOCTOSIGF();
                docto.TIP_DOC = dataReader.parseToString("TIP_DOC");
                docto.CVE_DOC = dataReader.parseToString("CVE_DOC");
                docto.ANT_SIG = dataReader.parseToString("ANT_SIG");
                docto.TIP_DOC_E = dataReader.parseToString("TIP_DOC_E");
                docto.CVE_DOC_E = dataReader.parseToString("CVE_DOC_E");
                docto.PARTIDA = dataReader.parseToInt("PARTIDA", 0);
                docto.PART_E = dataReader.parseToInt("PART_E", 0);
                docto.CANT_E   = dataReader.parseToFloat("CANT_E", 0);
                doctos.Add(docto);
            }, parameters);

            return doctos;
        }

        /// <summary>
        /// Works like getDoctosEBy but matches on CVE_DOC instead of CVE_DOC_E; the row mapping is
        /// written out twice, so a new column has to be added in both methods.
        /// </summary>
        public IEnumerable<DOCTOSIGF> getDoctosBy(string cve_doc, string tipDoc, string tipDocE)
        {
            List<DOCTOSIGF> doctos = new List<DOCTOSIGF>();
            string query = queryGetDoctos();

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", cve_doc.Trim()));
            parameters.Add(new SqlParameter("@TIP_DOC", tipDoc.Trim()));
            parameters.Add(new SqlParameter("@TIP_DOC_E", tipDocE.Trim()));

            connectionSql.query(query, (dataReader) =>
            {
                DOCTOSIGF docto = new DOCTOSIGF();
                docto.TIP_DOC = dataReader.parseToString("TIP_DOC");
                docto.CVE_DOC = dataReader.parseToString("CVE_DOC");
                docto.ANT_SIG = dataReader.parseToString("ANT_SIG");
                docto.TIP_DOC_E = dataReader.parseToString("TIP_DOC_E");
                docto.CVE_DOC_E = dataReader.parseToString("CVE_DOC_E");
                docto.PARTIDA = dataReader.parseToInt("PARTIDA", 0);
                docto.PART_E = dataReader.parseToInt("PART_E", 0);
                docto.CANT_E = dataReader.parseToFloat("CANT_E", 0);
                doctos.Add(docto);
            }, parameters);

            return doctos;
        }

        /// <summary>
        /// Returns true when the insert affects at least one row; exceptions are printed and give
        /// false.
        /// </summary>
        public bool save(DOCTOSIGF docto)
        {
            bool save = false;

            try
            {
                string query = querySave();

                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@TIP_DOC", docto.TIP_DOC));
                parameters.Add(new SqlParameter("@CVE_DOC", docto.CVE_DOC));
                parameters.Add(new SqlParameter("@ANT_SIG", docto.ANT_SIG));
                parameters.Add(new SqlParameter("@TIP_DOC_E", docto.TIP_DOC_E));
                parameters.Add(new SqlParameter("@CVE_DOC_E", docto.CVE_DOC_E));
                parameters.Add(new SqlParameter("@PARTIDA", docto.PARTIDA));
                parameters.Add(new SqlParameter("@PART_E", docto.PART_E));
                parameters.Add(new SqlParameter("@CANT_E", docto.CANT_E));

                int rowAffected = connectionSql.nonQuery(query, parameters);
                save = rowAffected >= 1;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: {0}", error);
            }

            return save;
        }

        /// <summary>
        /// The eight columns and eight placeholders pair by position; the fragments are joined
        /// without spaces, which SQL Server still parses.
        /// </summary>
        private string querySave()
        {
            string query = "";
            string table = FormatTableDatabase.getTableSae("DOCTOSIGF");

            query += string.Format("INSERT INTO {0}", table);
            query += "(TIP_DOC,CVE_DOC,ANT_SIG,TIP_DOC_E,CVE_DOC_E,PARTIDA,PART_E,CANT_E)";
            query += "VALUES";
            query += "(@TIP_DOC,@CVE_DOC,@ANT_SIG,@TIP_DOC_E,@CVE_DOC_E,@PARTIDA,@PART_E,@CANT_E)";

            return query;
        }

        private string queryGetDoctos()
        {
            string table = FormatTableDatabase.getTableSae("DOCTOSIGF");

            string query = "";

            // LTRIM on the column lets stored keys with leading spaces match the trimmed
            // parameter, and trailing spaces already compare as equal under SQL Server's padding
            // rules.
            query = string.Format("SELECT * FROM {0} WHERE" +
                                    " LTRIM(CVE_DOC)=@CVE_DOC AND TIP_DOC=@TIP_DOC AND TIP_DOC_E=@TIP_DOC_E",table);
                               
            return query;
        }

        private string queryGetDoctosE()
        {
            string table = FormatTableDatabase.getTableSae("DOCTOSIGF");

            string query = "";

            // Same filter as queryGetDoctos but on CVE_DOC_E, with the parameter named @CVE_DOC_E
            // to match getDoctosEBy.
            query = string.Format("SELECT * FROM {0} WHERE" +
                                   " LTRIM(CVE_DOC_E)=@CVE_DOC_E AND TIP_DOC=@TIP_DOC AND TIP_DOC_E=@TIP_DOC_E", table);

            return query;
        }


    }
}
