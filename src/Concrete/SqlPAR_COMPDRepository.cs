/*
 * Reads and inserts rows of the PAR_COMPD table. The table's physical name comes from
 * FormatTableDatabase.getTableSae each time a query string is built. Each public method follows
 * the same path: a private method builds the SQL text, the public method adds SqlParameter objects
 * named after its placeholders, and the shared connectionSql field runs it. Reads go through query
 * with a per-row callback, and the insert goes through nonQuery. getNumMov returns one movement
 * number, getBy maps every matching row into a PAR_COMPD entity, and save writes one entity and
 * reports success as a bool instead of throwing.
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
    /// <summary>
    /// Repository for purchase document lines in the PAR_COMPD table, whose name is resolved
    /// through FormatTableDatabase.getTableSae. Every method goes through the injected connection.
    /// </summary>
    public  class SqlPAR_COMPDRepository : IPAR_COMPDRepository
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so every method in this class shares the
        /// same ISqlConnectionDB that the caller supplied.
        /// </summary>
        ISqlConnectionDB connectionSql;

        public SqlPAR_COMPDRepository(ISqlConnectionDB connectionSql=null)
        {
            // With no argument a new SqlConnectionDB is created, so the parameterless constructor
            // works without any setup by the caller.
            if (connectionSql == null)
                connectionSql = new SqlConnectionDB();

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Finds the NUM_MOV of the line identified by document key, article key and line number.
        /// It returns 0 when no row matches, because numMov keeps its initial value if the callback
        /// never runs.
        /// </summary>
        public int getNumMov(string claveDocumento, string claveArticulo, int numPartida)
        {
            string sql = querySearchNumMov();
            int numMov = 0;

            List<IDataParameter> sqlParameters = new List<IDataParameter>();
            // Trim strips spaces from both ends of the key, and the query compares against
            // LTRIM(CVE_DOC). A stored key such as "   12" therefore matches an argument of "12 ".
            // A null claveDocumento throws NullReferenceException here, before any query runs.
            sqlParameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            // The article key is not trimmed and is compared with CVE_ART exactly as given, so
            // trailing or leading spaces in the argument matter.
            sqlParameters.Add(new SqlParameter("@CVE_ART", claveArticulo));
            sqlParameters.Add(new SqlParameter("@NUM_PAR", numPartida));

            connectionSql.query(sql, dataReader => {
                // TOP 1 limits the result to one row, so the callback runs at most once and this
                // is the only assignment that can set the result.
                numMov = MyHelpers.parseToInt(dataReader, "NUM_MOV", 0);
            }, sqlParameters);

            return numMov;
        }

        /// <summary>
        /// Returns every line of the document, or an empty list when none match. Each row delivered
        /// to the callback becomes a new PAR_COMPD, appended in the order the database returns the
        /// rows.
        /// </summary>
        public IEnumerable<PAR_COMPD> getBy(string claveDocumento)
        {
            List<PAR_COMPD> partidas = new List<PAR_COMPD>();
            string sql = queryGetBy(claveDocumento);

            List<IDataParameter> sqlParameters = new List<IDataParameter>();
            // Only @CVE_DOC is bound, trimmed the same way as in getNumMov so that it lines up
            // with the LTRIM(CVE_DOC) comparison in queryGetBy.
            sqlParameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));

            // Every column name read below must be present in the SELECT * result. Numeric reads
            // pass 0 or 0.0f to MyHelpers as the default argument, and text reads pass none.
            connectionSql.query(sql, dataReader => {
                PAR_COMPD partida = new PAR_COMPD();
                partida.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                partida.NUM_PAR = MyHelpers.parseToInt(dataReader, "NUM_PAR", 0);
                partida.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
                partida.CANT = MyHelpers.parseToFloat(dataReader, "CANT", 0.0f);
                partida.PXR = MyHelpers.parseToFloat(dataReader, "PXR", 0.0f);
                partida.PREC = MyHelpers.parseToFloat(dataReader, "PREC", 0.0f);
                partida.COST = MyHelpers.parseToFloat(dataReader, "COST", 0.0f);
                partida.IMPU1 = MyHelpers.parseToFloat(dataReader, "IMPU1", 0.0f);
                partida.IMPU2 = MyHelpers.parseToFloat(dataReader, "IMPU2", 0.0f);
                partida.IMPU3 = MyHelpers.parseToFloat(dataReader, "IMPU3", 0.0f);
                partida.IMPU4 = MyHelpers.parseToFloat(dataReader, "IMPU4", 0.0f);
                partida.IMP1APLA = MyHelpers.parseToInt(dataReader, "IMP1APLA", 0);
                partida.IMP2APLA = MyHelpers.parseToInt(dataReader, "IMP2APLA", 0);
                partida.IMP3APLA = MyHelpers.parseToInt(dataReader, "IMP3APLA", 0);
                partida.IMP4APLA = MyHelpers.parseToInt(dataReader, "IMP4APLA", 0);
                partida.TOTIMP1 = MyHelpers.parseToFloat(dataReader, "TOTIMP1", 0.0f);
                partida.TOTIMP2 = MyHelpers.parseToFloat(dataReader, "TOTIMP2", 0.0f);
                partida.TOTIMP3 = MyHelpers.parseToFloat(dataReader, "TOTIMP3", 0.0f);
                partida.TOTIMP4 = MyHelpers.parseToFloat(dataReader, "TOTIMP4", 0.0f);
                partida.DESCU = MyHelpers.parseToFloat(dataReader, "DESCU", 0.0f);
                partida.ACT_INV = MyHelpers.parseToString(dataReader, "ACT_INV");
                partida.TIP_CAM = MyHelpers.parseToFloat(dataReader, "TIP_CAM", 0.0f);
                partida.UNI_VENTA = MyHelpers.parseToString(dataReader, "UNI_VENTA");
                partida.TIPO_ELEM = MyHelpers.parseToString(dataReader, "TIPO_ELEM");
                partida.TIPO_PROD = MyHelpers.parseToString(dataReader, "TIPO_PROD");
                partida.CVE_OBS = MyHelpers.parseToInt(dataReader, "CVE_OBS", 0);
                partida.REG_SERIE = MyHelpers.parseToInt(dataReader, "REG_SERIE", 0);
                partida.E_LTPD = MyHelpers.parseToInt(dataReader, "E_LTPD", 0);
                partida.FACTCONV = MyHelpers.parseToFloat(dataReader, "FACTCONV", 0.0f);
                partida.COST_DEV = MyHelpers.parseToFloat(dataReader, "COST_DEV", 0.0f);
                partida.NUM_ALM = MyHelpers.parseToInt(dataReader, "NUM_ALM", 0);
                partida.MINDIRECTO = MyHelpers.parseToFloat(dataReader, "MINDIRECTO", 0.0f);
                partida.NUM_MOV = MyHelpers.parseToInt(dataReader, "NUM_MOV", 0);
                partida.TOT_PARTIDA = MyHelpers.parseToFloat(dataReader, "TOT_PARTIDA", 0.0f);
                partida.MAN_IEPS = MyHelpers.parseToString(dataReader, "MAN_IEPS");
                partida.APL_MAN_IMP = MyHelpers.parseToInt(dataReader, "APL_MAN_IMP", 0);
                partida.CUOTA_IEPS = MyHelpers.parseToFloat(dataReader, "CUOTA_IEPS", 0.0f);
                partida.APL_MAN_IEPS = MyHelpers.parseToString(dataReader, "APL_MAN_IEPS");
                partida.MTO_PORC = MyHelpers.parseToFloat(dataReader, "MTO_PORC", 0.0f);
                partida.MTO_CUOTA = MyHelpers.parseToFloat(dataReader, "MTO_CUOTA", 0.0f);
                partida.CVE_ESQ = MyHelpers.parseToInt(dataReader, "CVE_ESQ", 0);
                partida.DESCR_ART = MyHelpers.parseToString(dataReader, "DESCR_ART");

                partidas.Add(partida);
            }, sqlParameters);

            return partidas;
        }

        /// <summary>
        /// Inserts one line. Any exception, whether thrown while building parameters or by
        /// nonQuery, is caught here. Callers only ever see false, so they must check the return
        /// value.
        /// </summary>
        public bool save(PAR_COMPD parCompd)
        {
            bool isSave = false;

            try
            {
                string sql = querySave();

                List<IDataParameter> sqlParameters = new List<IDataParameter>();
                // Each placeholder in querySave needs a parameter of the same name in this list.
                // Adding a column means changing the column list, the VALUES list and this list
                // together.
                sqlParameters.Add(new SqlParameter("@CVE_DOC", parCompd.CVE_DOC));
                sqlParameters.Add(new SqlParameter("@NUM_PAR", parCompd.NUM_PAR));
                sqlParameters.Add(new SqlParameter("@CVE_ART", parCompd.CVE_ART));
                sqlParameters.Add(new SqlParameter("@CANT", parCompd.CANT));
                sqlParameters.Add(new SqlParameter("@PXR", parCompd.PXR));
                sqlParameters.Add(new SqlParameter("@PREC", parCompd.PREC));
                sqlParameters.Add(new SqlParameter("@COST", parCompd.COST));
                sqlParameters.Add(new SqlParameter("@IMPU1", parCompd.IMPU1));
                sqlParameters.Add(new SqlParameter("@IMPU2", parCompd.IMPU2));
                sqlParameters.Add(new SqlParameter("@IMPU3", parCompd.IMPU3));
                sqlParameters.Add(new SqlParameter("@IMPU4", parCompd.IMPU4));
                sqlParameters.Add(new SqlParameter("@IMP1APLA", parCompd.IMP1APLA));
                sqlParameters.Add(new SqlParameter("@IMP2APLA", parCompd.IMP2APLA));
                sqlParameters.Add(new SqlParameter("@IMP3APLA", parCompd.IMP3APLA));
                sqlParameters.Add(new SqlParameter("@IMP4APLA", parCompd.IMP4APLA));
                sqlParameters.Add(new SqlParameter("@TOTIMP1", parCompd.TOTIMP1));
                sqlParameters.Add(new SqlParameter("@TOTIMP2", parCompd.TOTIMP2));
                sqlParameters.Add(new SqlParameter("@TOTIMP3", parCompd.TOTIMP3));
                sqlParameters.Add(new SqlParameter("@TOTIMP4", parCompd.TOTIMP4));
                sqlParameters.Add(new SqlParameter("@DESCU", parCompd.DESCU));
                sqlParameters.Add(new SqlParameter("@ACT_INV", parCompd.ACT_INV));
                sqlParameters.Add(new SqlParameter("@TIP_CAM", parCompd.TIP_CAM));
                sqlParameters.Add(new SqlParameter("@UNI_VENTA", parCompd.UNI_VENTA));
                sqlParameters.Add(new SqlParameter("@TIPO_ELEM", parCompd.TIPO_ELEM));
                sqlParameters.Add(new SqlParameter("@TIPO_PROD", parCompd.TIPO_PROD));
                sqlParameters.Add(new SqlParameter("@CVE_OBS", parCompd.CVE_OBS));
                sqlParameters.Add(new SqlParameter("@REG_SERIE", parCompd.REG_SERIE));
                sqlParameters.Add(new SqlParameter("@E_LTPD", parCompd.E_LTPD));
                sqlParameters.Add(new SqlParameter("@FACTCONV", parCompd.FACTCONV));
                sqlParameters.Add(new SqlParameter("@COST_DEV", parCompd.COST_DEV));
                sqlParameters.Add(new SqlParameter("@NUM_ALM", parCompd.NUM_ALM));
                sqlParameters.Add(new SqlParameter("@MINDIRECTO", parCompd.MINDIRECTO));
                sqlParameters.Add(new SqlParameter("@NUM_MOV", parCompd.NUM_MOV));
                sqlParameters.Add(new SqlParameter("@TOT_PARTIDA", parCompd.TOT_PARTIDA));
                sqlParameters.Add(new SqlParameter("@MAN_IEPS", parCompd.MAN_IEPS));
                // These properties are nullable, so ?? sends DBNull.Value when they have no value.
                // The cast to object is needed because both sides of ?? must share a type.
                sqlParameters.Add(new SqlParameter("@APL_MAN_IMP", parCompd.APL_MAN_IMP ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@CUOTA_IEPS", parCompd.CUOTA_IEPS ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@APL_MAN_IEPS", parCompd.APL_MAN_IEPS ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@MTO_PORC", parCompd.MTO_PORC ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@MTO_CUOTA", parCompd.MTO_CUOTA ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@CVE_ESQ", parCompd.CVE_ESQ));
                sqlParameters.Add(new SqlParameter("@DESCR_ART", parCompd.DESCR_ART ?? (object)DBNull.Value));
                int affectedRows = this.connectionSql.nonQuery(sql, sqlParameters);
                // A single-row INSERT reports one affected row on success, so any count of 1 or
                // more is taken as saved and 0 as not saved.
                isSave = affectedRows >= 1;

            }
            catch( Exception ex)
            {
                // The whole exception, including its stack trace, is written to standard output
                // and is not rethrown, so isSave stays false.
                Console.WriteLine("Error: {0}",ex);
            }

            return isSave;
        }

        /// <summary>
        /// Lists 42 column names and 42 placeholders in matching order. The table name is formatted
        /// into the text because a SQL parameter cannot stand for a table name.
        /// </summary>
        private string querySave()
        {
            string sql = "";
            string tablePoliza = FormatTableDatabase.getTableSae("PAR_COMPD");
            sql += string.Format("INSERT INTO {0}(", tablePoliza);
            sql += "CVE_DOC,NUM_PAR,CVE_ART,CANT,PXR,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESCU,ACT_INV,TIP_CAM,UNI_VENTA,TIPO_ELEM,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,FACTCONV,COST_DEV,NUM_ALM,MINDIRECTO,NUM_MOV,TOT_PARTIDA,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART)";
            sql += "VALUES(@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXR,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESCU,@ACT_INV,@TIP_CAM,@UNI_VENTA,@TIPO_ELEM,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@FACTCONV,@COST_DEV,@NUM_ALM,@MINDIRECTO,@NUM_MOV,@TOT_PARTIDA,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART)";

            return sql;
        }

        private string queryGetBy(string cveDoc)
        {
            string tablePar_Compd = FormatTableDatabase.getTableSae("PAR_COMPD");
            string sql = "";
            // SELECT * returns every column of the table, and getBy picks the ones it maps by
            // name. LTRIM on the column lets keys stored with leading spaces match the trimmed
            // parameter.
            sql += string.Format("SELECT * FROM {0} WHERE LTRIM(CVE_DOC)=@CVE_DOC", tablePar_Compd);
            return sql;
        }

        private string querySearchNumMov()
        {
            string tablePar_Compd = FormatTableDatabase.getTableSae("PAR_COMPD");
            string sql = "";
            // The TOP 1 has no ORDER BY, so if several rows share the same document, article and
            // line number, SQL Server returns whichever one it reads first.
            sql += string.Format("SELECT TOP 1 NUM_MOV FROM {0} ", tablePar_Compd);
            sql += "WHERE LTRIM(CVE_DOC) = @CVE_DOC AND CVE_ART = @CVE_ART AND NUM_PAR = @NUM_PAR";
            return sql;
        }
    }
}
