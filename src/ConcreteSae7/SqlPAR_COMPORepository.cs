/*
 * Stores and reads the line items of a document in the PAR_COMPO table through an
 * ISqlConnectionDB, sending every value as a named SqlParameter. Each public method gets its SQL
 * from a private query builder, which asks FormatTableDatabase for the table name. It then hands
 * the text and parameters to the shared connection: nonQuery for writes, and query with a per-row
 * callback for reads. Lookups compare LTRIM(CVE_DOC) with a trimmed key, so stored keys with
 * leading spaces still match. The write methods catch any exception, print it to the console and
 * return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Model.Entities;
using Model.Abstract;
using Model.Helpers;
using FirebirdSql.Data.FirebirdClient;
using Model.Shared;
using Model.Concrete;

namespace Model.ConcreteSae7
{
    public class SqlPAR_COMPORepository : IPAR_COMPORepository
    {
        /// <summary>
        /// Shared by every method; it is set once in the constructor and never replaced.
        /// </summary>
        ISqlConnectionDB connectionSql;

        public SqlPAR_COMPORepository(ISqlConnectionDB connectionSql = null)
        {
            // Without an argument a new SqlConnectionDB is created, so callers can inject another
            // ISqlConnectionDB or rely on the default one.
            if (connectionSql == null) connectionSql = new SqlConnectionDB();
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Inserts one row and returns true when nonQuery reports at least one affected row. It
        /// returns false both when no row was affected and when anything throws, since the catch
        /// swallows the exception after printing it.
        /// </summary>
        public bool save(PAR_COMPO parCompo)
        {
            bool result = false;
            try
            {
                string query = querySave();

                // Parameter names must match the placeholders in querySave. SqlClient binds them
                // by name, so their order here does not matter, but a missing or misspelled one
                // makes the insert fail and save return false.
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_DOC", parCompo.CVE_DOC));
                parameters.Add(new SqlParameter("@NUM_PAR", parCompo.NUM_PAR));
                parameters.Add(new SqlParameter("@CVE_ART", parCompo.CVE_ART));
                parameters.Add(new SqlParameter("@CANT", parCompo.CANT));
                parameters.Add(new SqlParameter("@PXR", parCompo.PXR));
                parameters.Add(new SqlParameter("@PREC", parCompo.PREC));
                parameters.Add(new SqlParameter("@COST", parCompo.COST));
                parameters.Add(new SqlParameter("@IMPU1", parCompo.IMPU1));
                parameters.Add(new SqlParameter("@IMPU2", parCompo.IMPU2));
                parameters.Add(new SqlParameter("@IMPU3", parCompo.IMPU3));
                parameters.Add(new SqlParameter("@IMPU4", parCompo.IMPU4));
                parameters.Add(new SqlParameter("@IMP1APLA", parCompo.IMP1APLA));
                parameters.Add(new SqlParameter("@IMP2APLA", parCompo.IMP2APLA));
                parameters.Add(new SqlParameter("@IMP3APLA", parCompo.IMP3APLA));
                parameters.Add(new SqlParameter("@IMP4APLA", parCompo.IMP4APLA));
                parameters.Add(new SqlParameter("@TOTIMP1", parCompo.TOTIMP1));
                parameters.Add(new SqlParameter("@TOTIMP2", parCompo.TOTIMP2));
                parameters.Add(new SqlParameter("@TOTIMP3", parCompo.TOTIMP3));
                parameters.Add(new SqlParameter("@TOTIMP4", parCompo.TOTIMP4));
                parameters.Add(new SqlParameter("@DESCU", parCompo.DESCU));
                parameters.Add(new SqlParameter("@ACT_INV", parCompo.ACT_INV));
                parameters.Add(new SqlParameter("@TIP_CAM", parCompo.TIP_CAM));
                parameters.Add(new SqlParameter("@UNI_VENTA", parCompo.UNI_VENTA));
                parameters.Add(new SqlParameter("@TIPO_ELEM", parCompo.TIPO_ELEM));
                parameters.Add(new SqlParameter("@TIPO_PROD", parCompo.TIPO_PROD));
                parameters.Add(new SqlParameter("@CVE_OBS", parCompo.CVE_OBS));
                parameters.Add(new SqlParameter("@E_LTPD", parCompo.E_LTPD));
                parameters.Add(new SqlParameter("@REG_SERIE", parCompo.REG_SERIE));
                parameters.Add(new SqlParameter("@FACTCONV", parCompo.FACTCONV));
                parameters.Add(new SqlParameter("@COST_DEV", parCompo.COST_DEV));
                parameters.Add(new SqlParameter("@NUM_ALM", parCompo.NUM_ALM));
                parameters.Add(new SqlParameter("@MINDIRECTO", parCompo.MINDIRECTO));
                parameters.Add(new SqlParameter("@NUM_MOV", parCompo.NUM_MOV));
                parameters.Add(new SqlParameter("@TOT_PARTIDA", parCompo.TOT_PARTIDA));
                parameters.Add(new SqlParameter("@MAN_IEPS", parCompo.MAN_IEPS));
                // Empty nullable members go out as DBNull.Value, because SqlClient treats a
                // parameter whose Value is null as not supplied. The (object) cast gives both
                // branches of the conditional a common type.
                parameters.Add(new SqlParameter("@APL_MAN_IMP", parCompo.APL_MAN_IMP.HasValue ? (object)parCompo.APL_MAN_IMP.GetValueOrDefault() : DBNull.Value));
                parameters.Add(new SqlParameter("@CUOTA_IEPS", parCompo.CUOTA_IEPS.HasValue ? (object)parCompo.CUOTA_IEPS.GetValueOrDefault() : DBNull.Value));
                // The ?? operator does the same swap to DBNull.Value in one step.
                parameters.Add(new SqlParameter("@APL_MAN_IEPS", parCompo.APL_MAN_IEPS ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@MTO_PORC", parCompo.MTO_PORC.HasValue ? (object)parCompo.MTO_PORC.GetValueOrDefault() : DBNull.Value));
                parameters.Add(new SqlParameter("@MTO_CUOTA", parCompo.MTO_CUOTA.HasValue ? (object)parCompo.MTO_CUOTA.GetValueOrDefault() : DBNull.Value));
                parameters.Add(new SqlParameter("@CVE_ESQ", parCompo.CVE_ESQ));
                parameters.Add(new SqlParameter("@DESCR_ART", parCompo.DESCR_ART ?? (object)DBNull.Value));

                int rowsAfetected = connectionSql.nonQuery(query,parameters);
                result = rowsAfetected >= 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}",e);
            }
            return result;
        }

        /// <summary>
        /// Returns every line of the document, ordered by NUM_PAR ascending, and an unknown key
        /// gives an empty list. A null key throws from Trim before any query runs, and nothing here
        /// catches it.
        /// </summary>
        public IEnumerable<PAR_COMPO> getBy(string claveDocumento)
        {
            List<PAR_COMPO> partidas = new List<PAR_COMPO>();
            string query = queryGetBy();
            List<IDataParameter> parameters = new List<IDataParameter>();
            // Trimming here and LTRIM in queryGetBy together let a stored key with leading spaces,
            // such as "   42", match an input of "42 ".
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            // This read uses the injected connectionSql, so a connection passed to the
            // constructor applies here too.
            connectionSql.query(query, dataReader =>
            {
                // The callback runs once per result row and builds one PAR_COMPO for it, appending
                // it to partidas.
                PAR_COMPO partida = new PAR_COMPO();
                partida.CVE_DOC = dataReader.parseToString("CVE_DOC");
                partida.NUM_PAR = dataReader.parseToInt("NUM_PAR");
                partida.CVE_ART = dataReader.parseToString("CVE_ART");
                partida.CANT = dataReader.parseToFloat("CANT");
                partida.PXR = dataReader.parseToFloat("PXR");
                partida.PREC = dataReader.parseToFloat("PREC");
                partida.COST = dataReader.parseToFloat("COST");
                partida.IMPU1 = dataReader.parseToFloat("IMPU1");
                partida.IMPU2 = dataReader.parseToFloat("IMPU2");
                partida.IMPU3 = dataReader.parseToFloat("IMPU3");
                partida.IMPU4 = dataReader.parseToFloat("IMPU4");
                partida.IMP1APLA = dataReader.parseToInt("IMP1APLA");
                partida.IMP2APLA = dataReader.parseToInt("IMP2APLA");
                partida.IMP3APLA = dataReader.parseToInt("IMP3APLA");
                partida.IMP4APLA = dataReader.parseToInt("IMP4APLA");
                partida.TOTIMP1 = dataReader.parseToFloat("TOTIMP1");
                partida.TOTIMP2 = dataReader.parseToFloat("TOTIMP2");
                partida.TOTIMP3 = dataReader.parseToFloat("TOTIMP3");
                partida.TOTIMP4 = dataReader.parseToFloat("TOTIMP4");
                partida.DESCU = dataReader.parseToFloat("DESCU");
                partida.ACT_INV = dataReader.parseToString("ACT_INV");
                partida.TIP_CAM = dataReader.parseToFloat("TIP_CAM");
                partida.UNI_VENTA = dataReader.parseToString("UNI_VENTA");
                partida.TIPO_ELEM = dataReader.parseToString("TIPO_ELEM");
                partida.TIPO_PROD = dataReader.parseToString("TIPO_PROD");
                partida.E_LTPD = dataReader.parseToInt("E_LTPD");
                partida.CVE_OBS = dataReader.parseToInt("CVE_OBS");
                partida.REG_SERIE = dataReader.parseToInt("REG_SERIE");
                partida.FACTCONV = dataReader.parseToFloat("FACTCONV");
                partida.COST_DEV = dataReader.parseToFloat("COST_DEV");
                partida.NUM_ALM = dataReader.parseToInt("NUM_ALM");
                partida.MINDIRECTO = dataReader.parseToFloat("MINDIRECTO");
                partida.NUM_MOV = dataReader.parseToInt("NUM_MOV");
                partida.TOT_PARTIDA = dataReader.parseToFloat("TOT_PARTIDA");
                partida.MAN_IEPS = dataReader.parseToString("MAN_IEPS");
                partida.APL_MAN_IMP = dataReader.parseToInt("APL_MAN_IMP");
                partida.CUOTA_IEPS = dataReader.parseToFloat("CUOTA_IEPS");
                partida.APL_MAN_IEPS = dataReader.parseToString("APL_MAN_IEPS");
                partida.MTO_PORC = dataReader.parseToFloat("MTO_PORC");
                partida.MTO_CUOTA = dataReader.parseToFloat("MTO_CUOTA");
                partida.CVE_ESQ = dataReader.parseToInt("CVE_ESQ");
                partida.DESCR_ART = dataReader.parseToString("DESCR_ART");
                partidas.Add(partida);
            }, parameters);
            // The line numbers are printed in read order and again after sorting; this console
            // output does not affect the result.
            partidas.ForEach(p => Console.WriteLine(p.NUM_PAR+", "));
            // Sorting happens in memory because queryGetBy has no ORDER BY, so the server may
            // return rows in any order; rows read as 3, 1, 2 come back as 1, 2, 3.
            partidas = partidas.OrderBy(p => p.NUM_PAR).ToList();
            partidas.ForEach(p => Console.WriteLine(p.NUM_PAR + ", "));
            return partidas;
        }

        /// <summary>
        /// Reads PXR for the line identified by document, article and line number. When nothing
        /// matches, the callback never runs and 0 is returned. Only the document key is trimmed;
        /// claveArticulo is compared exactly as given.
        /// </summary>
        public float getPXR(string claveDocumento, string claveArticulo, int numPartida)
        {
            string query = querySearchPXR();
            float pxr = 0;

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            parameters.Add(new SqlParameter("@CVE_ART", claveArticulo));
            parameters.Add(new SqlParameter("@NUM_PAR", numPartida));

            connectionSql.query(query, dataReader =>
            {
                pxr = dataReader.parseToFloat("PXR");
            }, parameters);
            return pxr;
        }

        /// <summary>
        /// Totals PXR and CANT over all lines of a document into a new PAR_COMPO whose other
        /// members keep their defaults. The method returns null only if the reader yields no row at
        /// all.
        /// </summary>
        public PAR_COMPO getSumPXRAndCANT(string claveDocumento)
        {
            string query = querySearchSumPXRAndCANT();
            PAR_COMPO partida = null;
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));

            connectionSql.query(query, dataReader =>
            {
                partida = new PAR_COMPO();
                partida.PXR = dataReader.parseToFloat("PXR");
                partida.CANT = dataReader.parseToFloat("CANT");
            }, parameters);
            return partida;
        }

        /// <summary>
        /// Overwrites PXR on every row matching document, article and line number, so several rows
        /// change if several share that key. Returns true if at least one row changed, and false on
        /// no match or on any exception.
        /// </summary>
        public bool updatePXR(string claveDocumento, string claveArticulo, int numPartida, float PXR)
        {
            bool result = false;
            try
            {
                string query = queryUpdatePXR();
                List<IDataParameter> parameters = new List<IDataParameter>();
                // Prints only the SQL text; the parameter values are not shown.
                Console.WriteLine(query);
                parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
                parameters.Add(new SqlParameter("@CVE_ART", claveArticulo));
                parameters.Add(new SqlParameter("@NUM_PAR", numPartida));
                parameters.Add(new SqlParameter("@PXR", PXR));

                int rowsAfetected = connectionSql.nonQuery(query, parameters);
                result = rowsAfetected >= 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
            }
            return result;
        }

        /// <summary>
        /// The column list and VALUES list pair up by position, so the nth column receives the nth
        /// placeholder. Adding a column means adding it to both lists here and adding a matching
        /// parameter in save.
        /// </summary>
        private string querySave()
        {
            string query = "";
            // The table name is formatted into the text rather than passed as a parameter, because
            // SQL identifiers cannot be sent as parameters.
            string table = FormatTableDatabase.getTableSae("PAR_COMPO");
            query += String.Format("INSERT INTO {0}",table);
            query += "(CVE_DOC,NUM_PAR,CVE_ART,CANT,PXR,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESCU,ACT_INV,TIP_CAM,UNI_VENTA,TIPO_ELEM,TIPO_PROD,CVE_OBS,E_LTPD,REG_SERIE,FACTCONV,COST_DEV,NUM_ALM,MINDIRECTO,NUM_MOV,TOT_PARTIDA,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART)";
            query += "VALUES(@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXR,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESCU,@ACT_INV,@TIP_CAM,@UNI_VENTA,@TIPO_ELEM,@TIPO_PROD,@CVE_OBS,@E_LTPD,@REG_SERIE,@FACTCONV,@COST_DEV,@NUM_ALM,@MINDIRECTO,@NUM_MOV,@TOT_PARTIDA,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART)";
            return query;
        }

        private string querySearchPXR()
        {
            string table = FormatTableDatabase.getTableSae("PAR_COMPO");
            string query = "";
            // TOP 1 keeps the reader to a single row even if several lines share the same key.
            query += String.Format("SELECT TOP 1 PXR FROM {0} ", table);
            // LTRIM is applied only to the stored column; the caller trims the parameter, so both
            // sides lose their leading spaces before comparison.
            query += "WHERE LTRIM(CVE_DOC) = @CVE_DOC AND CVE_ART = @CVE_ART AND NUM_PAR = @NUM_PAR";
            return query;
        }

        private string querySearchSumPXRAndCANT()
        {
            string table = FormatTableDatabase.getTableSae("PAR_COMPO");
            string query = "";
            // SUM without GROUP BY returns exactly one row even when no line matches, and in that
            // case both sums are NULL.
            query += String.Format("SELECT SUM(PXR) AS PXR,sum(CANT) AS CANT FROM {0} ", table);
            query += "WHERE LTRIM(CVE_DOC) = @CVE_DOC";
            return query;
        }

        private string queryUpdatePXR()
        {
            string query = "";
            string table = FormatTableDatabase.getTableSae("PAR_COMPO");
            query += String.Format("UPDATE {0} SET PXR=@PXR ",table);
            // The update uses the same match as querySearchPXR, so getPXR reads back the row this
            // updates.
            query += "WHERE LTRIM(CVE_DOC) = @CVE_DOC AND CVE_ART = @CVE_ART AND NUM_PAR = @NUM_PAR";
            return query;
        }

        private string queryGetBy()
        {
            string table = FormatTableDatabase.getTableSae("PAR_COMPO");
            string query = "";
            // getBy reads each column by name, so the column order of the table does not matter
            // for SELECT *.
            query += String.Format("SELECT * FROM {0} WHERE LTRIM(CVE_DOC)=@CVE_DOC", table);
            return query;
        }
    }
}
