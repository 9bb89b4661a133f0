/*
 * Writes rows of the PAR_FACTC table, taken from PAR_FACTC entities, through an injected
 * ISqlConnectionDB. Save inserts a full row and updatePXS rewrites the PXS column of one existing
 * row. Each public method gets its SQL text from a private builder, binds every value as a named
 * SqlParameter, and passes both to connectionSql.nonQuery. Both methods return true when at least
 * one row is affected. They return false when no row is affected or when any exception is thrown;
 * the exception is caught and printed to the console rather than passed to the caller.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.ConcreteSae7
{
    /// <summary>
    /// Holds no state besides the connection, and nothing here opens, closes or commits anything,
    /// so that is left entirely to connectionSql.
    /// </summary>
    public class SqlPAR_FACTCRepository : IPAR_FACTCRepository
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards; every command of this class runs
        /// through it.
        /// </summary>
        ISqlConnectionDB connectionSql;
        /// <summary>
        /// Passing null, or no argument, builds a default SqlConnectionDB; a caller can supply its
        /// own ISqlConnectionDB instead.
        /// </summary>
        public SqlPAR_FACTCRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }
        /// <summary>
        /// Changes only PXS on the rows matched by document, article and line number, and leaves
        /// every other column as it is. When no row matches, nonQuery reports 0 and the method
        /// returns false without inserting anything.
        /// </summary>
        public bool updatePXS(PAR_FACTC partida)
        {
            bool result = false;
            try
            {
                var query = queryUpdatePXS();
                List<IDataParameter> parameters = new List<IDataParameter>();
                // SqlClient binds these by name, so their order here need not follow the order of
                // the placeholders in queryUpdatePXS.
                parameters.Add(new SqlParameter("@CVE_DOC", partida.CVE_DOC));
                parameters.Add(new SqlParameter("@CVE_ART", partida.CVE_ART));
                parameters.Add(new SqlParameter("@NUM_PAR", partida.NUM_PAR));
                parameters.Add(new SqlParameter("@PXS", partida.PXS));

                var rowAffected = connectionSql.nonQuery(query, parameters);

                // If the key matched several rows, all of them receive the new PXS and the result
                // is still true, since any count of one or more counts as success.
                result = rowAffected >= 1 ? true : false;
            }
            catch (Exception e)
            {
                // Failures from reading partida, from building parameters or from nonQuery all end
                // here, so the caller sees only false and the exception text goes to the console.
                Console.WriteLine("Error: {0}", e);
            }
            return result;
        }

        public bool Save(PAR_FACTC partida)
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
                // Only MAN_IEPS, APL_MAN_IEPS, DESCR_ART and UUID are turned from null into
                // DBNull.Value, so these columns can be stored as NULL; all other values are
                // passed as they are.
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
        /// The column list and the VALUES list pair up by position: a column added to one must be
        /// added at the same place in the other, plus a matching parameter in Save. The table name
        /// is spliced into the text, while all values stay bound as parameters.
        /// </summary>
        private string querySave()
        {
            var tableName = Concrete.FormatTableDatabase.getTableSae("PAR_FACTC");
            string query = string.Format("INSERT INTO {0}", tableName);
            query += "(CVE_DOC,NUM_PAR,CVE_ART,CANT,PXS,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESC1,DESC2,DESC3,COMI,APAR,ACT_INV,NUM_ALM,POLIT_APLI,TIP_CAM,UNI_VENTA,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,TIPO_ELEM,NUM_MOV,TOT_PARTIDA,IMPRIMIR,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART,UUID,VERSION_SINC)";
            query += "VALUES(@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXS,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESC1,@DESC2,@DESC3,@COMI,@APAR,@ACT_INV,@NUM_ALM,@POLIT_APLI,@TIP_CAM,@UNI_VENTA,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@TIPO_ELEM,@NUM_MOV,@TOT_PARTIDA,@IMPRIMIR,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART,@UUID,@VERSION_SINC)";
            return query;

        }
        /// <summary>
        /// Compares the key columns without trimming, unlike the PAR_FACTD reads that use
        /// LTRIM(CVE_DOC), so the values in partida must equal the stored keys.
        /// </summary>
        private string queryUpdatePXS()
        {
            var tableName = Concrete.FormatTableDatabase.getTableSae("PAR_FACTC");
            string query = string.Format("UPDATE {0} SET PXS=@PXS ", tableName);
            query += "WHERE CVE_DOC=@CVE_DOC AND CVE_ART=@CVE_ART AND NUM_PAR=@NUM_PAR";
            return query;
        }
    }
}
