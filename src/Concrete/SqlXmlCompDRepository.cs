/*
 * Persists an XmlCompD into two ERP tables. The header goes into the table named by
 * getTableErp("COMPDERP") and each line item into the one for "PAR_COMPDERP", after which that
 * item's stock in its warehouse is reduced by its quantity. The public save(XmlCompD) drives the
 * flow: it saves the header first, then for each line item runs the line save followed by
 * updateInve. All database work goes through the ISqlConnectionDB given to the constructor, which
 * is also handed to SqlMultiInveRepository for the stock update. Each step reports success as a
 * bool; caught exceptions are written to the console and returned as false.
 */
using FirebirdSql.Data.FirebirdClient;
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using Model.Concrete;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlXmlCompDRepository : IXmlCompDRepository
    {
        /// <summary>
        /// Connection shared by the header insert, the line inserts and the stock update; the code
        /// here neither opens nor closes it.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        public SqlXmlCompDRepository(ISqlConnectionDB connectionSql)
        {
            this.connectionSql = connectionSql;
        }

        public bool save(XmlCompD devolucion)
        {
            bool res = true;
            // Because && short-circuits, once any step returns false every later insert and stock
            // update is skipped, and rows written by earlier steps are not undone by this method.
            res = res && this.save(devolucion.Header, devolucion.UUID);
            Int32 contPartidas = 0;
            foreach (PAR_COMPD partida in devolucion.Partidas)
            {
                contPartidas++;
                // Each line key is its 1-based position placed in front of the document UUID,
                // since Int32 + String is string concatenation: with UUID "ABC" the lines get
                // "1ABC", "2ABC", and so on.
                res = res && this.save(partida, contPartidas + devolucion.UUID);
                // The stock update runs only when its own line insert and every earlier step
                // succeeded, so a failed insert leaves that article's stock untouched.
                res = res && this.updateInve(partida);
            }
            // A document with no line items returns just the header result.
            return res;
        }

        /// <summary>
        /// Inserts one header row keyed by uuid and returns true when at least one row was
        /// affected. Values are bound by name, so every parameter name here must match a
        /// placeholder built by querySave.
        /// </summary>
        public bool save(COMPD compd, String uuid)
        {
            bool res = false;
            try
            {
                String query = this.querySave();

                // Optional fields that are missing are sent as DBNull.Value, because ADO.NET does
                // not send a parameter holding a plain null as SQL NULL. Five amounts (CAN_TOT,
                // IMP_TOT1, IMP_TOT4, DES_TOT, IMPORTE) go through MyHelpers.parseToFloatRound
                // with 2; the other amounts are passed as they stand.
                List<IDataParameter> parameters = new List<IDataParameter>()
                {
                    new SqlParameter("@DUUID", uuid),
                    new SqlParameter("@TIP_DOC", compd.TIP_DOC),
                    new SqlParameter("@CVE_DOC", compd.CVE_DOC),
                    new SqlParameter("@CVE_CLPV", compd.CVE_CLPV),
                    new SqlParameter("@STATUS", compd.STATUS),
                    new SqlParameter("@SU_REFER", compd.SU_REFER),
                    new SqlParameter("@FECHA_DOC", compd.FECHA_DOC),
                    new SqlParameter("@FECHA_REC", compd.FECHA_REC),
                    new SqlParameter("@FECHA_PAG", compd.FECHA_PAG),
                    new SqlParameter("@FECHA_CANCELA", (compd.FECHA_CANCELA.HasValue) ? compd.FECHA_CANCELA.Value : (object)DBNull.Value),
                    new SqlParameter("@CAN_TOT", MyHelpers.parseToFloatRound(compd.CAN_TOT, 2)),
                    new SqlParameter("@IMP_TOT1", MyHelpers.parseToFloatRound(compd.IMP_TOT1, 2)),
                    new SqlParameter("@IMP_TOT2", compd.IMP_TOT2),
                    new SqlParameter("@IMP_TOT3", compd.IMP_TOT3),
                    new SqlParameter("@IMP_TOT4", MyHelpers.parseToFloatRound(compd.IMP_TOT4, 2)),
                    new SqlParameter("@DES_TOT", MyHelpers.parseToFloatRound(compd.DES_TOT, 2)),
                    new SqlParameter("@DES_FIN", compd.DES_FIN),
                    new SqlParameter("@TOT_IND", compd.TOT_IND),
                    new SqlParameter("@OBS_COND", compd.OBS_COND),
                    new SqlParameter("@CVE_OBS", compd.CVE_OBS),
                    new SqlParameter("@NUM_ALMA", compd.NUM_ALMA),
                    new SqlParameter("@ACT_CXP", compd.ACT_CXP),
                    new SqlParameter("@ACT_COI", compd.ACT_COI),
                    new SqlParameter("@ENLAZADO", compd.ENLAZADO),
                    new SqlParameter("@TIP_DOC_E", compd.TIP_DOC_E),
                    new SqlParameter("@NUM_MONED", compd.NUM_MONED),
                    new SqlParameter("@TIPCAMB", compd.TIPCAMB),
                    new SqlParameter("@NUM_PAGOS", compd.NUM_PAGOS),
                    new SqlParameter("@FECHAELAB", compd.FECHAELAB),
                    new SqlParameter("@SERIE", compd.SERIE),
                    new SqlParameter("@FOLIO", compd.FOLIO),
                    new SqlParameter("@CTLPOL", compd.CTLPOL),
                    new SqlParameter("@ESCFD", compd.ESCFD),
                    new SqlParameter("@CONTADO", compd.CONTADO),
                    new SqlParameter("@BLOQ", compd.BLOQ),
                    new SqlParameter("@DES_FIN_PORC", compd.DES_FIN_PORC),
                    new SqlParameter("@DES_TOT_PORC", compd.DES_TOT_PORC),
                    new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(compd.IMPORTE, 2)),
                    new SqlParameter("@TIP_DOC_ANT", compd.TIP_DOC_ANT),
                    new SqlParameter("@DOC_ANT", (compd.DOC_ANT == null) ? (object)DBNull.Value : compd.DOC_ANT),
                    new SqlParameter("@TIP_DOC_SIG", (compd.TIP_DOC_SIG == null) ? (object)DBNull.Value : compd.TIP_DOC_SIG),
                    new SqlParameter("@DOC_SIG", (compd.DOC_SIG == null) ? (object)DBNull.Value : compd.DOC_SIG),
                    new SqlParameter("@FORMAENVIO", (compd.FORMAENVIO == null) ? (object)DBNull.Value : compd.FORMAENVIO)
                };

                int rows = this.connectionSql.nonQuery(query, parameters);
                // Zero affected rows gives false without any exception.
                res = (rows >= 1);
            }
            catch (Exception e)
            {
                // The exception, with its stack trace from ToString, is only printed; the caller
                // sees just false.
                Console.WriteLine("Error: {0}", e);
            }

            return res;
        }

        /// <summary>
        /// Inserts one line item row under the key composed in save(XmlCompD). Success follows the
        /// same rule as the header save, and the parameter names must stay in step with
        /// querySavePar.
        /// </summary>
        public bool save(PAR_COMPD parCompd, String uuid)
        {
            bool res = false;
            try
            {
                String query = this.querySavePar();

                // Unlike the header, no amount is rounded here; only APL_MAN_IMP, CUOTA_IEPS,
                // APL_MAN_IEPS, MTO_PORC, MTO_CUOTA and DESCR_ART become DBNull.Value when
                // missing.
                List<IDataParameter> parameters = new List<IDataParameter>()
                {
                    new SqlParameter("@PAR_UUID", uuid),
                    new SqlParameter("@CVE_DOC", parCompd.CVE_DOC),
                    new SqlParameter("@NUM_PAR", parCompd.NUM_PAR),
                    new SqlParameter("@CVE_ART", parCompd.CVE_ART),
                    new SqlParameter("@CANT", parCompd.CANT),
                    new SqlParameter("@PXR", parCompd.PXR),
                    new SqlParameter("@PREC", parCompd.PREC),
                    new SqlParameter("@COST", parCompd.COST),
                    new SqlParameter("@IMPU1", parCompd.IMPU1),
                    new SqlParameter("@IMPU2", parCompd.IMPU2),
                    new SqlParameter("@IMPU3", parCompd.IMPU3),
                    new SqlParameter("@IMPU4", parCompd.IMPU4),
                    new SqlParameter("@IMP1APLA", parCompd.IMP1APLA),
                    new SqlParameter("@IMP2APLA", parCompd.IMP2APLA),
                    new SqlParameter("@IMP3APLA", parCompd.IMP3APLA),
                    new SqlParameter("@IMP4APLA", parCompd.IMP4APLA),
                    new SqlParameter("@TOTIMP1", parCompd.TOTIMP1),
                    new SqlParameter("@TOTIMP2", parCompd.TOTIMP2),
                    new SqlParameter("@TOTIMP3", parCompd.TOTIMP3),
                    new SqlParameter("@TOTIMP4", parCompd.TOTIMP4),
                    new SqlParameter("@DESCU", parCompd.DESCU),
                    new SqlParameter("@ACT_INV", parCompd.ACT_INV),
                    new SqlParameter("@TIP_CAM", parCompd.TIP_CAM),
                    new SqlParameter("@UNI_VENTA", parCompd.UNI_VENTA),
                    new SqlParameter("@TIPO_ELEM", parCompd.TIPO_ELEM),
                    new SqlParameter("@TIPO_PROD", parCompd.TIPO_PROD),
                    new SqlParameter("@CVE_OBS", parCompd.CVE_OBS),
                    new SqlParameter("@REG_SERIE", parCompd.REG_SERIE),
                    new SqlParameter("@E_LTPD", parCompd.E_LTPD),
                    new SqlParameter("@FACTCONV", parCompd.FACTCONV),
                    new SqlParameter("@COST_DEV", parCompd.COST_DEV),
                    new SqlParameter("@NUM_ALM", parCompd.NUM_ALM),
                    new SqlParameter("@MINDIRECTO", parCompd.MINDIRECTO),
                    new SqlParameter("@NUM_MOV", parCompd.NUM_MOV),
                    new SqlParameter("@TOT_PARTIDA", parCompd.TOT_PARTIDA),
                    new SqlParameter("@MAN_IEPS", parCompd.MAN_IEPS),
                    new SqlParameter("@APL_MAN_IMP", (parCompd.APL_MAN_IMP.HasValue)? parCompd.APL_MAN_IMP : (object)DBNull.Value),
                    new SqlParameter("@CUOTA_IEPS", (parCompd.CUOTA_IEPS.HasValue)? parCompd.CUOTA_IEPS : (object)DBNull.Value),
                    new SqlParameter("@APL_MAN_IEPS", (parCompd.APL_MAN_IEPS == null) ? (object)DBNull.Value : parCompd.APL_MAN_IEPS),
                    new SqlParameter("@MTO_PORC", (parCompd.MTO_PORC.HasValue) ? parCompd.MTO_PORC : (object)DBNull.Value),
                    new SqlParameter("@MTO_CUOTA", (parCompd.MTO_CUOTA.HasValue) ? parCompd.MTO_CUOTA : (object)DBNull.Value),
                    new SqlParameter("@CVE_ESQ", parCompd.CVE_ESQ),
                    new SqlParameter("@DESCR_ART", (parCompd.DESCR_ART == null) ? (object)DBNull.Value : parCompd.DESCR_ART)
                };

                int rows = this.connectionSql.nonQuery(query, parameters);
                res = (rows >= 1);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
            }

            return res;
        }

        /// <summary>
        /// Applies one line item to warehouse stock by read-modify-write: it reads the current
        /// quantity for CVE_ART in NUM_ALM, subtracts CANT and writes the difference back. For
        /// example, a stock of 10 and a CANT of 3 is stored as 7, and a CANT larger than the stock
        /// yields a negative value.
        /// </summary>
        private bool updateInve(PAR_COMPD partida)
        {
            // Starts false, so an exception is logged and reported as failure; otherwise the
            // result of updateExist is returned.
            bool res = false;
            try
            {
                // Built on the same connection object that ran the inserts.
                SqlMultiInveRepository multInveRepo = new SqlMultiInveRepository(this.connectionSql);
                // The read and the write are two separate calls, so the value written is based on
                // the stock seen at the moment of this read.
                Single multExist = multInveRepo.getExist(partida.CVE_ART, partida.NUM_ALM);
                MULT multi = new MULT()
                {
                    CVE_ART = partida.CVE_ART,
                    EXIST = multExist - partida.CANT,
                    CVE_ALM = partida.NUM_ALM
                };
                res = multInveRepo.updateExist(multi);
            }
            catch (Exception e)
            {
                Console.WriteLine(String.Format("Error: {0}", e));
            }

            return res;
        }

        /// <summary>
        /// Builds the header INSERT. The table name from FormatTableDatabase.getTableErp is
        /// formatted into the text, while every value stays an @ placeholder. The column list and
        /// the VALUES list must keep the same order and length.
        /// </summary>
        private String querySave()
        {
            String query = "";
            String table = FormatTableDatabase.getTableErp("COMPDERP");
            query += String.Format("INSERT INTO {0}(DUUID,TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,SU_REFER,FECHA_DOC,FECHA_REC,FECHA_PAG,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,TOT_IND,OBS_COND,CVE_OBS,NUM_ALMA,ACT_CXP,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,SERIE,FOLIO,CTLPOL,ESCFD,CONTADO,BLOQ,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,FORMAENVIO)", table);
            query += "VALUES (@DUUID,@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@SU_REFER,@FECHA_DOC,@FECHA_REC,@FECHA_PAG,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@TOT_IND,@OBS_COND,@CVE_OBS,@NUM_ALMA,@ACT_CXP,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@SERIE,@FOLIO,@CTLPOL,@ESCFD,@CONTADO,@BLOQ,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,@FORMAENVIO)";
            return query;
        }

        /// <summary>
        /// Follows the querySave pattern for the line item table; when adding a column, keep the
        /// column list, the VALUES list and the parameter names in save(PAR_COMPD, String) in step.
        /// </summary>
        private String querySavePar()
        {
            String query = "";
            String table = FormatTableDatabase.getTableErp("PAR_COMPDERP");
            query += String.Format("INSERT INTO {0}(", table);
            query += "PAR_UUID,CVE_DOC,NUM_PAR,CVE_ART,CANT,PXR,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESCU,ACT_INV,TIP_CAM,UNI_VENTA,TIPO_ELEM,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,FACTCONV,COST_DEV,NUM_ALM,MINDIRECTO,NUM_MOV,TOT_PARTIDA,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART)";
            query += "VALUES(@PAR_UUID,@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXR,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESCU,@ACT_INV,@TIP_CAM,@UNI_VENTA,@TIPO_ELEM,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@FACTCONV,@COST_DEV,@NUM_ALM,@MINDIRECTO,@NUM_MOV,@TOT_PARTIDA,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART)";
            return query;
        }
    }
}
