/*
 * Reads and writes rows of the PAR_FACTD table through an injected ISqlConnectionDB. getBy loads
 * every row of one document into PAR_FACTD entities, and getNumMov looks up the NUM_MOV of a
 * single line. save inserts a full row with the same column set that SqlPAR_FACTCRepository writes
 * to PAR_FACTC. Each method gets its SQL from a builder that resolves the table name through
 * FormatTableDatabase.getTableSae and binds values as named parameters. The two reads let
 * exceptions reach the caller, while save catches them, prints them and returns false.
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
    /// <summary>
    /// Holds no state besides the connection; each call builds a fresh parameter list and query
    /// text.
    /// </summary>
    public class SqlPAR_FACTDRepository : IPAR_FACTDRepository
    {
        ISqlConnectionDB connectionSql;
        /// <summary>
        /// A null or omitted connection is replaced with a new SqlConnectionDB, so connectionSql is
        /// never null after construction.
        /// </summary>
        public SqlPAR_FACTDRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns 0 when no row matches, because the reader callback never runs and numMov keeps
        /// its start value; a caller cannot tell that case from a stored NUM_MOV of 0.
        /// </summary>
        public int getNumMov(string claveDocumento, string claveArticulo, int numPartida)
        {
            var query = querySearchNumMov();
            int numMov = 0;
            List<IDataParameter> parameters = new List<IDataParameter>();
            // Only the document key is trimmed, because the query compares it with LTRIM(CVE_DOC):
            // a stored "  A1" and an argument " A1" both reduce to "A1" and match. A null
            // claveDocumento throws here, outside any try, and the exception reaches the caller.
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            // CVE_ART and NUM_PAR are compared as given, without any trimming on either side.
            parameters.Add(new SqlParameter("@CVE_ART", claveArticulo));
            parameters.Add(new SqlParameter("@NUM_PAR", numPartida));
            connectionSql.query(query, (dataReader) =>
            {
                // The callback runs once per returned row; with TOP 1 in the query that is at most
                // once, so this single assignment decides the result.
                numMov = dataReader.parseToInt("NUM_MOV");
            }, parameters);
            return numMov;
        }

        /// <summary>
        /// Returns every line of the document in a new list, which is empty when nothing matches.
        /// The list is filled completely before it is returned, so it can be enumerated more than
        /// once.
        /// </summary>
        public IEnumerable<PAR_FACTD> getBy(string claveDocumento)
        {
            List<PAR_FACTD> partidas = new List<PAR_FACTD>();
            var query = queryGetBy();
            List<IDataParameter> parameters = new List<IDataParameter>();
            // Trimmed for the same LTRIM comparison used by getNumMov; an argument of "  F100 " is
            // bound as "F100".
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            // This read uses the injected connectionSql, so a connection passed to the constructor
            // takes part in this query.
            connectionSql.query(query, (dataReader) =>
            {
                // Each column is read by name, so the column order of SELECT * does not matter,
                // but each name below must be a column the table returns. The parse helper chosen
                // for a column must agree with the type of the PAR_FACTD property and with what
                // save writes for it.
                var partida = new PAR_FACTD();
                partida.CVE_DOC = dataReader.parseToString("CVE_DOC");
                partida.NUM_PAR = dataReader.parseToInt("NUM_PAR");
                partida.CVE_ART = dataReader.parseToString("CVE_ART");
                partida.CANT = dataReader.parseToFloat("CANT");
                partida.PXS = dataReader.parseToFloat("PXS");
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
                partida.DESC1 = dataReader.parseToFloat("DESC1");
                partida.DESC2 = dataReader.parseToFloat("DESC2");
                partida.DESC3 = dataReader.parseToFloat("DESC3");
                partida.COMI = dataReader.parseToFloat("COMI");
                partida.APAR = dataReader.parseToFloat("APAR");
                partida.ACT_INV = dataReader.parseToString("ACT_INV");
                partida.NUM_ALM = dataReader.parseToInt("NUM_ALM");
                partida.POLIT_APLI = dataReader.parseToString("POLIT_APLI");
                partida.TIP_CAM = dataReader.parseToFloat("TIP_CAM");
                partida.UNI_VENTA = dataReader.parseToString("UNI_VENTA");
                partida.TIPO_PROD = dataReader.parseToString("TIPO_PROD");
                partida.CVE_OBS = dataReader.parseToInt("CVE_OBS");
                partida.REG_SERIE = dataReader.parseToInt("REG_SERIE");
                partida.E_LTPD = dataReader.parseToInt("E_LTPD");
                partida.TIPO_ELEM = dataReader.parseToString("TIPO_ELEM");
                partida.NUM_MOV = dataReader.parseToInt("NUM_MOV");
                partida.TOT_PARTIDA = dataReader.parseToFloat("TOT_PARTIDA");
                partida.IMPRIMIR = dataReader.parseToString("IMPRIMIR");
                partida.MAN_IEPS = dataReader.parseToString("MAN_IEPS");
                partida.APL_MAN_IMP = dataReader.parseToInt("APL_MAN_IMP");
                partida.CUOTA_IEPS = dataReader.parseToFloat("CUOTA_IEPS");
                partida.APL_MAN_IEPS = dataReader.parseToString("APL_MAN_IEPS");
                partida.MTO_PORC = dataReader.parseToFloat("MTO_PORC");
                partida.MTO_CUOTA = dataReader.parseToFloat("MTO_CUOTA");
                partida.CVE_ESQ = dataReader.parseToInt("CVE_ESQ");
                partida.DESCR_ART = dataReader.parseToString("DESCR_ART");
                partida.UUID = dataReader.parseToString("UUID");
                partida.VERSION_SINC = dataReader.parseToDate("VERSION_SINC");
                partidas.Add(partida);
            }, parameters);
            return partidas;
        }

        /// <summary>
        /// Performs the same insert as SqlPAR_FACTCRepository.Save, but against PAR_FACTD. Success
        /// means at least one row was affected; any exception is printed and turned into false.
        /// </summary>
        public bool save(PAR_FACTD partida)
        {
            bool result = false;
            try
            {
                var query = querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_DOC", partida.CVE_DOC));
                parameters.Add(new SqlParameter("@NUM_PAR", partida.NUM_PAR));
                parameters.Add(new SqlParameter("@CVE_ART", partida.CVE_ART));
                parameters.Add(new SqlParameter("@CANT", partida.CANT));
                parameters.Add(new SqlParameter("@PXS", partida.PXS));
                parameters.Add(new SqlParameter("@PREC", partida.PREC));
                parameters.Add(new SqlParameter("@COST", partida.COST));
                parameters.Add(new SqlParameter("@IMPU1", partida.IMPU1));
                parameters.Add(new SqlParameter("@IMPU2", partida.IMPU2));
                parameters.Add(new SqlParameter("@IMPU3", partida.IMPU3));
                parameters.Add(new SqlParameter("@IMPU4", partida.IMPU4));
                parameters.Add(new SqlParameter("@IMP1APLA", partida.IMP1APLA));
                parameters.Add(new SqlParameter("@IMP2APLA", partida.IMP2APLA));
                parameters.Add(new SqlParameter("@IMP3APLA", partida.IMP3APLA));
                parameters.Add(new SqlParameter("@IMP4APLA", partida.IMP4APLA));
                parameters.Add(new SqlParameter("@TOTIMP1", partida.TOTIMP1));
                parameters.Add(new SqlParameter("@TOTIMP2", partida.TOTIMP2));
                parameters.Add(new SqlParameter("@TOTIMP3", partida.TOTIMP3));
                parameters.Add(new SqlParameter("@TOTIMP4", partida.TOTIMP4));
                parameters.Add(new SqlParameter("@DESC1", partida.DESC1));
                parameters.Add(new SqlParameter("@DESC2", partida.DESC2));
                parameters.Add(new SqlParameter("@DESC3", partida.DESC3));
                parameters.Add(new SqlParameter("@COMI", partida.COMI));
                parameters.Add(new SqlParameter("@APAR", partida.APAR));
                parameters.Add(new SqlParameter("@ACT_INV", partida.ACT_INV));
                parameters.Add(new SqlParameter("@NUM_ALM", partida.NUM_ALM));
                parameters.Add(new SqlParameter("@POLIT_APLI", partida.POLIT_APLI));
                parameters.Add(new SqlParameter("@TIP_CAM", partida.TIP_CAM));
                parameters.Add(new SqlParameter("@UNI_VENTA", partida.UNI_VENTA));
                parameters.Add(new SqlParameter("@TIPO_PROD", partida.TIPO_PROD));
                parameters.Add(new SqlParameter("@CVE_OBS", partida.CVE_OBS));
                parameters.Add(new SqlParameter("@REG_SERIE", partida.REG_SERIE));
                parameters.Add(new SqlParameter("@E_LTPD", partida.E_LTPD));
                parameters.Add(new SqlParameter("@TIPO_ELEM", partida.TIPO_ELEM));
                parameters.Add(new SqlParameter("@NUM_MOV", partida.NUM_MOV));
                parameters.Add(new SqlParameter("@TOT_PARTIDA", partida.TOT_PARTIDA));
                parameters.Add(new SqlParameter("@IMPRIMIR", partida.IMPRIMIR));
                // As in the PAR_FACTC insert, only these four optional fields are converted from
                // null to DBNull.Value; the rest are bound unchanged.
                parameters.Add(new SqlParameter("@MAN_IEPS", partida.MAN_IEPS ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@APL_MAN_IMP", partida.APL_MAN_IMP));
                parameters.Add(new SqlParameter("@CUOTA_IEPS", partida.CUOTA_IEPS));
                parameters.Add(new SqlParameter("@APL_MAN_IEPS", partida.APL_MAN_IEPS ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@MTO_PORC", partida.MTO_PORC));
                parameters.Add(new SqlParameter("@MTO_CUOTA", partida.MTO_CUOTA));
                parameters.Add(new SqlParameter("@CVE_ESQ", partida.CVE_ESQ));
                parameters.Add(new SqlParameter("@DESCR_ART", partida.DESCR_ART ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@UUID", partida.UUID ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@VERSION_SINC", partida.VERSION_SINC));

                var rowAffected = connectionSql.nonQuery(query, parameters);

                result = rowAffected >= 1 ? true : false;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
            }
            return result;
        }


        /// <summary>
        /// The column list and the VALUES list pair up by position, and every placeholder needs a
        /// parameter of the same name in save. Only the table name is formatted into the text.
        /// </summary>
        public string querySave()
        { 
            var tableName = FormatTableDatabase.getTableSae("PAR_FACTD");
            string query = "";
            query += string.Format("INSERT INTO {0}(CVE_DOC,NUM_PAR,CVE_ART,CANT,PXS,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESC1,DESC2,DESC3,COMI,APAR,ACT_INV,NUM_ALM,POLIT_APLI,TIP_CAM,UNI_VENTA,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,TIPO_ELEM,NUM_MOV,TOT_PARTIDA,IMPRIMIR,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART,UUID,VERSION_SINC)", tableName);
            query += "VALUES(@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXS,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESC1,@DESC2,@DESC3,@COMI,@APAR,@ACT_INV,@NUM_ALM,@POLIT_APLI,@TIP_CAM,@UNI_VENTA,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@TIPO_ELEM,@NUM_MOV,@TOT_PARTIDA,@IMPRIMIR,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART,@UUID,@VERSION_SINC)";
            return query;
        }

        /// <summary>
        /// LTRIM on the stored key together with Trim on the argument lets keys with leading
        /// padding match; SQL Server equality on strings already disregards trailing spaces.
        /// </summary>
        private string queryGetBy()
        {
            var tableName = FormatTableDatabase.getTableSae("PAR_FACTD");
            string query = "";
            query += string.Format("SELECT * FROM {0} WHERE LTRIM(CVE_DOC)=@CVE_DOC", tableName);
            return query;
        }

        /// <summary>
        /// TOP 1 keeps the reader to a single row, which getNumMov relies on for its one assignment
        /// of numMov.
        /// </summary>
        private string querySearchNumMov()
        {
            var tableName = FormatTableDatabase.getTableSae("PAR_FACTD");
            string query = "";
            query += string.Format("SELECT TOP 1 NUM_MOV FROM {0} " , tableName);
            query += "WHERE LTRIM(CVE_DOC) = @CVE_DOC AND CVE_ART = @CVE_ART AND NUM_PAR = @NUM_PAR";
            return query;
        }
    }
}
