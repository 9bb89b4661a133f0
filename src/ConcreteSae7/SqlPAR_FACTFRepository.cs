/*
 * Reads and writes rows of the PAR_FACTF table through an ISqlConnectionDB, mapping each row to
 * and from a PAR_FACTF entity. Each public method builds its SQL text in a private query method
 * and sends every value as a named SqlParameter. The table name comes from
 * FormatTableDatabase.getTableSae. Writes go through connectionSql.nonQuery and report success
 * when at least one row is affected, while reads go through connectionSql.query with a callback
 * that copies columns out of the reader. The only shared state is the connection object set once
 * in the constructor, so the methods can be called in any order.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.ConcreteSae7
{
    /// <summary>
    /// Each public method issues one command through connectionSql and keeps nothing between calls.
    /// </summary>
    public class SqlPAR_FACTFRepository : IPAR_FACTFRepository
    {
        /// <summary>
        /// Set only in the constructor and never null afterwards; all four public methods use it.
        /// </summary>
        ISqlConnectionDB connectionSql;
        /// <summary>
        /// Passing nothing, or null, makes the repository create its own SqlConnectionDB; any other
        /// ISqlConnectionDB passed here is used as given. The parameter is replaced before it is
        /// stored, so the field is assigned on one line for both cases.
        /// </summary>
        public SqlPAR_FACTFRepository(ISqlConnectionDB connectionSql=null)
        {
            if(connectionSql==null){
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns NUM_MOV of the row matching document key, article key and line number, or 0 when
        /// no row matches, because numMov starts at 0 and only changes inside the reader callback.
        /// A null claveDocumento throws on Trim before any query runs, and exceptions from the read
        /// are not caught here.
        /// </summary>
        public int getNumMov(string claveDocumento,string claveArticulo,int numPartida)
        {
            string query = querySearchNumMov();
            int numMov = 0;
            List<IDataParameter> arrayParameter = new List<IDataParameter>();
            // Only the document key is trimmed; the SQL applies LTRIM to CVE_DOC, so stored keys
            // with leading spaces still match. claveArticulo is compared exactly as passed.
            arrayParameter.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            arrayParameter.Add(new SqlParameter("@CVE_ART", claveArticulo));
            arrayParameter.Add(new SqlParameter("@NUM_PAR", numPartida));
            // The lambda writes to the captured local numMov; with TOP 1 in the query, at most one
            // row's value can be assigned.
            connectionSql.query(query, (dataReader) => {
                numMov = Helpers.MyHelpers.parseToInt(dataReader, "NUM_MOV");
            }, arrayParameter);
            return numMov;
        }

        /// <summary>
        /// Sets PXS on the rows identified by CVE_DOC, CVE_ART and NUM_PAR. Returns false both when
        /// no row matches and when the command throws, so the two cases look the same to the
        /// caller.
        /// </summary>
        public bool updatePXS(PAR_FACTF partida)
        {
            bool result = false;
            try
            {
                string query = queryUpdatePXS();

                List<IDataParameter> arrayParameter = new List<IDataParameter>();
                // CVE_DOC is sent untrimmed and queryUpdatePXS compares it without LTRIM, so the
                // key must be passed exactly as stored, leading spaces included, unlike in getBy
                // and getNumMov.
                arrayParameter.Add(new SqlParameter("@CVE_DOC", partida.CVE_DOC));
                arrayParameter.Add(new SqlParameter("@CVE_ART", partida.CVE_ART));
                arrayParameter.Add(new SqlParameter("@NUM_PAR", partida.NUM_PAR));
                arrayParameter.Add(new SqlParameter("@PXS", partida.PXS));
                int affectedRow = connectionSql.nonQuery(query, arrayParameter);
                result = (affectedRow >= 1 ? true : false);
            }
            catch (Exception e)
            {
                // The exception is written to the console and swallowed; result keeps its initial
                // false.
                Console.WriteLine("Error: {0}", e);
            }
            return result;
        }

        /// <summary>
        /// Inserts one PAR_FACTF row covering the 47 columns listed in querySave. Returns true when
        /// nonQuery reports at least one affected row; any exception is printed and turned into
        /// false.
        /// </summary>
        public bool save(PAR_FACTF partida)
        {
            bool result = false;
            try
            {
                string query = querySave();
                List<IDataParameter> arrayParameter = new List<IDataParameter>();

                // Every name added here must appear in the VALUES list of querySave. SqlParameter
                // binds by name, so the order of these adds does not matter, but a missing name
                // makes SQL Server reject the command, which lands in the catch below.
                arrayParameter.Add(new SqlParameter("@CVE_DOC",partida.CVE_DOC));
                arrayParameter.Add(new SqlParameter("@NUM_PAR", partida.NUM_PAR));
                arrayParameter.Add(new SqlParameter("@CVE_ART", partida.CVE_ART));
                arrayParameter.Add(new SqlParameter("@CANT", partida.CANT));
                arrayParameter.Add(new SqlParameter("@PXS", partida.PXS));
                arrayParameter.Add(new SqlParameter("@PREC", partida.PREC));
                // Only COST, TOTIMP1, TOTIMP4 and TOT_PARTIDA pass through parseToFloatRound with
                // 2 as the second argument; every other numeric field, TOTIMP2 and TOTIMP3
                // included, is sent unchanged.
                arrayParameter.Add(new SqlParameter("@COST", Helpers.MyHelpers.parseToFloatRound(partida.COST,2)));
                arrayParameter.Add(new SqlParameter("@IMPU1", partida.IMPU1));
                arrayParameter.Add(new SqlParameter("@IMPU2", partida.IMPU2));
                arrayParameter.Add(new SqlParameter("@IMPU3", partida.IMPU3));
                arrayParameter.Add(new SqlParameter("@IMPU4", partida.IMPU4));
                arrayParameter.Add(new SqlParameter("@IMP1APLA", partida.IMP1APLA));
                arrayParameter.Add(new SqlParameter("@IMP2APLA", partida.IMP2APLA));
                arrayParameter.Add(new SqlParameter("@IMP3APLA", partida.IMP3APLA));
                arrayParameter.Add(new SqlParameter("@IMP4APLA", partida.IMP4APLA));
                arrayParameter.Add(new SqlParameter("@TOTIMP1", Helpers.MyHelpers.parseToFloatRound(partida.TOTIMP1,2)));
                arrayParameter.Add(new SqlParameter("@TOTIMP2", partida.TOTIMP2));
                arrayParameter.Add(new SqlParameter("@TOTIMP3", partida.TOTIMP3));
                arrayParameter.Add(new SqlParameter("@TOTIMP4", Helpers.MyHelpers.parseToFloatRound(partida.TOTIMP4,2)));
                arrayParameter.Add(new SqlParameter("@DESC1", partida.DESC1));
                arrayParameter.Add(new SqlParameter("@DESC2", partida.DESC2));
                arrayParameter.Add(new SqlParameter("@DESC3", partida.DESC3));
                arrayParameter.Add(new SqlParameter("@COMI", partida.COMI));
                arrayParameter.Add(new SqlParameter("@APAR", partida.APAR));
                arrayParameter.Add(new SqlParameter("@ACT_INV", partida.ACT_INV));
                arrayParameter.Add(new SqlParameter("@NUM_ALM", partida.NUM_ALM));
                arrayParameter.Add(new SqlParameter("@POLIT_APLI", partida.POLIT_APLI));
                arrayParameter.Add(new SqlParameter("@TIP_CAM", partida.TIP_CAM));
                arrayParameter.Add(new SqlParameter("@UNI_VENTA", partida.UNI_VENTA));
                arrayParameter.Add(new SqlParameter("@TIPO_PROD", partida.TIPO_PROD));
                arrayParameter.Add(new SqlParameter("@CVE_OBS", partida.CVE_OBS));
                arrayParameter.Add(new SqlParameter("@REG_SERIE", partida.REG_SERIE));
                arrayParameter.Add(new SqlParameter("@E_LTPD", partida.E_LTPD));
                arrayParameter.Add(new SqlParameter("@TIPO_ELEM", partida.TIPO_ELEM));
                arrayParameter.Add(new SqlParameter("@NUM_MOV", partida.NUM_MOV));
                arrayParameter.Add(new SqlParameter("@TOT_PARTIDA", Helpers.MyHelpers.parseToFloatRound(partida.TOT_PARTIDA,2)));
                arrayParameter.Add(new SqlParameter("@IMPRIMIR", partida.IMPRIMIR));
                // Only MAN_IEPS, APL_MAN_IEPS, DESCR_ART and UUID map null to DBNull.Value.
                // ADO.NET treats a parameter whose Value is null as not supplied, so any other
                // field left null makes the insert fail and save return false.
                arrayParameter.Add(new SqlParameter("@MAN_IEPS",(object)partida.MAN_IEPS ?? DBNull.Value));
                arrayParameter.Add(new SqlParameter("@APL_MAN_IMP", partida.APL_MAN_IMP));
                arrayParameter.Add(new SqlParameter("@CUOTA_IEPS", partida.CUOTA_IEPS));
                arrayParameter.Add(new SqlParameter("@APL_MAN_IEPS", (object)partida.APL_MAN_IEPS ?? DBNull.Value));
                arrayParameter.Add(new SqlParameter("@MTO_PORC", partida.MTO_PORC));
                arrayParameter.Add(new SqlParameter("@MTO_CUOTA", partida.MTO_CUOTA));
                arrayParameter.Add(new SqlParameter("@CVE_ESQ", partida.CVE_ESQ));
                arrayParameter.Add(new SqlParameter("@DESCR_ART", (object)partida.DESCR_ART ?? DBNull.Value));
                arrayParameter.Add(new SqlParameter("@UUID", (object)partida.UUID ?? DBNull.Value));
                arrayParameter.Add(new SqlParameter("@VERSION_SINC", partida.VERSION_SINC));

                int affectedRow = connectionSql.nonQuery(query, arrayParameter);
                result = (affectedRow >= 1 ? true : false);
            }catch(Exception e){
                Console.WriteLine("Error: {0}", e);
            }
            return result;
        }

        /// <summary>
        /// Returns every line of the given document as a new list, empty when nothing matches. The
        /// key is trimmed on both sides of the comparison: input " F10 " becomes "F10" and matches
        /// a stored "   F10" after LTRIM. Exceptions from the read propagate to the caller.
        /// </summary>
        public IEnumerable<PAR_FACTF> getBy(string claveDocumento)
        {
            List<PAR_FACTF> partidas = new List<PAR_FACTF>();
            string query = queryGetBy();
            List<IDataParameter> arrayParameter = new List<IDataParameter>();
            arrayParameter.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            // The read runs on the connection given to the constructor.
            // Each column is read through the MyHelpers parse methods by column name. If a column
            // is renamed in the table, this mapping must change with it, since SELECT * gives no
            // compile-time check.
            connectionSql.query(query, (dataReader) => {
                // A new entity is created per row, so the items in partidas never share an
                // instance.
                PAR_FACTF partida = new PAR_FACTF();
                partida.CVE_DOC = Helpers.MyHelpers.parseToString(dataReader, "CVE_DOC");
                partida.NUM_PAR = Helpers.MyHelpers.parseToInt(dataReader, "NUM_PAR");
                partida.CVE_ART = Helpers.MyHelpers.parseToString(dataReader, "CVE_ART");
                partida.CANT = Helpers.MyHelpers.parseToFloat(dataReader, "CANT");
                partida.PXS = Helpers.MyHelpers.parseToFloat(dataReader, "PXS");
                partida.PREC = Helpers.MyHelpers.parseToFloat(dataReader, "PREC");
                partida.COST = Helpers.MyHelpers.parseToFloat(dataReader, "COST");
                partida.IMPU1 = Helpers.MyHelpers.parseToFloat(dataReader, "IMPU1");
                partida.IMPU2 = Helpers.MyHelpers.parseToFloat(dataReader, "IMPU2");
                partida.IMPU3 = Helpers.MyHelpers.parseToFloat(dataReader, "IMPU3");
                partida.IMPU4 = Helpers.MyHelpers.parseToFloat(dataReader, "IMPU4");
                partida.IMP1APLA = Helpers.MyHelpers.parseToInt(dataReader, "IMP1APLA");
                partida.IMP2APLA = Helpers.MyHelpers.parseToInt(dataReader, "IMP2APLA");
                partida.IMP3APLA = Helpers.MyHelpers.parseToInt(dataReader, "IMP3APLA");
                partida.IMP4APLA = Helpers.MyHelpers.parseToInt(dataReader, "IMP4APLA");
                partida.TOTIMP1 = Helpers.MyHelpers.parseToFloat(dataReader, "TOTIMP1");
                partida.TOTIMP2 = Helpers.MyHelpers.parseToFloat(dataReader, "TOTIMP2");
                partida.TOTIMP3 = Helpers.MyHelpers.parseToFloat(dataReader, "TOTIMP3");
                partida.TOTIMP4 = Helpers.MyHelpers.parseToFloat(dataReader, "TOTIMP4");
                partida.DESC1 = Helpers.MyHelpers.parseToFloat(dataReader, "DESC1");
                partida.DESC2 = Helpers.MyHelpers.parseToFloat(dataReader, "DESC2");
                partida.DESC3 = Helpers.MyHelpers.parseToFloat(dataReader, "DESC3");
                partida.COMI = Helpers.MyHelpers.parseToFloat(dataReader, "COMI");
                partida.APAR = Helpers.MyHelpers.parseToFloat(dataReader, "APAR");
                partida.ACT_INV = Helpers.MyHelpers.parseToString(dataReader, "ACT_INV");
                partida.NUM_ALM = Helpers.MyHelpers.parseToInt(dataReader, "NUM_ALM");
                partida.POLIT_APLI = Helpers.MyHelpers.parseToString(dataReader, "POLIT_APLI");
                partida.TIP_CAM = Helpers.MyHelpers.parseToFloat(dataReader, "TIP_CAM");
                partida.UNI_VENTA = Helpers.MyHelpers.parseToString(dataReader, "UNI_VENTA");
                partida.TIPO_PROD = Helpers.MyHelpers.parseToString(dataReader, "TIPO_PROD");
                partida.CVE_OBS = Helpers.MyHelpers.parseToInt(dataReader, "CVE_OBS");
                partida.REG_SERIE = Helpers.MyHelpers.parseToInt(dataReader, "REG_SERIE");
                partida.E_LTPD = Helpers.MyHelpers.parseToInt(dataReader, "E_LTPD");
                partida.TIPO_ELEM = Helpers.MyHelpers.parseToString(dataReader, "TIPO_ELEM");
                partida.NUM_MOV = Helpers.MyHelpers.parseToInt(dataReader, "NUM_MOV");
                partida.TOT_PARTIDA = Helpers.MyHelpers.parseToFloat(dataReader, "TOT_PARTIDA");
                partida.IMPRIMIR = Helpers.MyHelpers.parseToString(dataReader, "IMPRIMIR");
                partida.MAN_IEPS = Helpers.MyHelpers.parseToString(dataReader, "MAN_IEPS");
                partida.APL_MAN_IMP = Helpers.MyHelpers.parseToInt(dataReader, "APL_MAN_IMP");
                partida.CUOTA_IEPS = Helpers.MyHelpers.parseToFloat(dataReader, "CUOTA_IEPS");
                partida.APL_MAN_IEPS = Helpers.MyHelpers.parseToString(dataReader, "APL_MAN_IEPS");
                partida.MTO_PORC = Helpers.MyHelpers.parseToFloat(dataReader, "MTO_PORC");
                partida.MTO_CUOTA = Helpers.MyHelpers.parseToFloat(dataReader, "MTO_CUOTA");
                partida.CVE_ESQ = Helpers.MyHelpers.parseToInt(dataReader, "CVE_ESQ");
                partida.DESCR_ART = Helpers.MyHelpers.parseToString(dataReader, "DESCR_ART");
                partida.UUID = Helpers.MyHelpers.parseToString(dataReader, "UUID");
                // VERSION_SINC is the only column read as a date; save writes it back under the
                // same parameter name.
                partida.VERSION_SINC = Helpers.MyHelpers.parseToDate(dataReader,"VERSION_SINC");
                partidas.Add(partida);
            }, arrayParameter);
            return partidas;
        }

        /// <summary>
        /// Builds the INSERT text; the table name from getTableSae is pasted into the SQL while all
        /// values stay parameters. The column list and the VALUES list must keep the same order and
        /// length, 47 each, since SQL Server pairs them by position.
        /// </summary>
        string querySave()
        {
            string tb=Concrete.FormatTableDatabase.getTableSae("PAR_FACTF");
            string query = String.Format("INSERT INTO {0}", tb);
            query += "(CVE_DOC,NUM_PAR,CVE_ART,CANT,PXS,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESC1,DESC2,DESC3,COMI,APAR,ACT_INV,NUM_ALM,POLIT_APLI,TIP_CAM,UNI_VENTA,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,TIPO_ELEM,NUM_MOV,TOT_PARTIDA,IMPRIMIR,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART,UUID,VERSION_SINC)";
            // The closing parenthesis of the column list runs straight into VALUES with no space,
            // which SQL Server accepts.
            query += "VALUES(@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXS,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESC1,@DESC2,@DESC3,@COMI,@APAR,@ACT_INV,@NUM_ALM,@POLIT_APLI,@TIP_CAM,@UNI_VENTA,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@TIPO_ELEM,@NUM_MOV,@TOT_PARTIDA,@IMPRIMIR,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART,@UUID,@VERSION_SINC)";
            return query;
        }

        /// <summary>
        /// SELECT * returns every column, which getBy then reads by name. LTRIM on CVE_DOC pairs
        /// with the Trim in getBy, so leading spaces on either side do not block a match.
        /// </summary>
        string queryGetBy()
        {
            string tb = Concrete.FormatTableDatabase.getTableSae("PAR_FACTF");
            string query = "";
            query += String.Format("SELECT * FROM {0} WHERE LTRIM(CVE_DOC)=@CVE_DOC", tb);
            return query;
        }

        string queryUpdatePXS()
        {
            string tb = Concrete.FormatTableDatabase.getTableSae("PAR_FACTF");
            // The document key is compared as stored, without LTRIM. Only PXS changes, and every
            // row sharing the three key values is updated, each counting toward the affected-row
            // total.
            string query = string.Format("UPDATE {0} SET PXS=@PXS WHERE CVE_DOC=@CVE_DOC AND CVE_ART=@CVE_ART AND NUM_PAR=@NUM_PAR",tb);
            return query;
        }


        /// <summary>
        /// TOP 1 caps the result at one row, so getNumMov receives at most one NUM_MOV even if
        /// several rows share the three key values. As in queryGetBy, the document key is matched
        /// after LTRIM.
        /// </summary>
        string querySearchNumMov()
        {
            string tb = Concrete.FormatTableDatabase.getTableSae("PAR_FACTF");
            string query = "";
            query += string.Format("SELECT TOP 1 NUM_MOV FROM {0} ", tb);
            query += "WHERE LTRIM(CVE_DOC) = @CVE_DOC AND CVE_ART = @CVE_ART AND NUM_PAR = @NUM_PAR";
            return query;
        }
        
    }
}
