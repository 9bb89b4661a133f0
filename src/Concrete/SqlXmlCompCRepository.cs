/*
 * Saves a purchase read from XML into two ERP tables: one header row, then one row per line item,
 * raising stock for each line as it is written. The public save(XmlCompC) drives the flow: it
 * inserts the header under the purchase UUID, then inserts each line item and adds that item's
 * quantity to the stored stock for its article and warehouse. Table names come from
 * FormatTableDatabase.getTableErp, and every value travels as a named SqlParameter through the
 * injected ISqlConnectionDB. Failures come back as false, and any exception is written to the
 * console rather than rethrown.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlXmlCompCRepository: IXmlCompCRepository
    {
        /// <summary>
        /// The one connection used for both inserts; updateInve also hands it to
        /// SqlMultiInveRepository, so stock reads and writes go through the same connection object.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        public SqlXmlCompCRepository(ISqlConnectionDB connectionSql)
        {
            this.connectionSql = connectionSql;
        }

        public bool save(XmlCompC compra)
        {
            bool hecho = true;
            hecho = hecho && this.save(compra.Header, compra.UUID);
            // The counter is raised before use, so the first line item gets 1.
            int idx = 0;
            foreach (PAR_COMPC partida in compra.Partidas)
            {
                idx+=1;
                // The int and string concatenate, so with a UUID of "ABC" the second line is keyed
                // "2ABC". Within one purchase this gives each line a distinct key.
                hecho = hecho && this.save(partida, idx + compra.UUID);
                // Stock is updated right after each line's own insert, not after all lines are
                // saved.
                hecho = hecho && this.updateInve(partida);
            }

            return hecho;
        }

        /// <summary>
        /// guarda la compra
        /// </summary>
        public bool save(COMPC compc, string uuid)
        {
            // Starting at false means an exception anywhere below makes the method report failure.
            bool hecho = false;
            try
            {
                String sql = this.querySave();
                // Names must match the placeholders built in querySave. FECHA_PAG is sent as a
                // short date string in the current culture, unlike the other dates. CAN_TOT,
                // IMP_TOT4 and IMPORTE are rounded to 2 decimals by MyHelpers.parseToFloatRound.
                // Nullable fields are mapped to DBNull.Value because ADO.NET treats a parameter
                // whose Value is null as not supplied.
                List<IDataParameter> values = new List<IDataParameter>()
                {
                    new SqlParameter("@UUID",uuid),
                    new SqlParameter("@TIP_DOC",compc.TIP_DOC),
                    new SqlParameter("@CVE_DOC",compc.CVE_DOC),
                    new SqlParameter("@CVE_CLPV",compc.CVE_CLPV),
                    new SqlParameter("@STATUS",compc.STATUS),
                    new SqlParameter("@SU_REFER",compc.SU_REFER),
                    new SqlParameter("@FECHA_DOC",compc.FECHA_DOC),
                    new SqlParameter("@FECHA_REC",compc.FECHA_REC),
                    new SqlParameter("@FECHA_PAG",compc.FECHA_PAG.ToShortDateString()),
                    new SqlParameter("@FECHA_CANCELA",(compc.FECHA_CANCELA == null)? DBNull.Value: (object)compc.FECHA_CANCELA),
                    new SqlParameter("@CAN_TOT",MyHelpers.parseToFloatRound(compc.CAN_TOT,2)),
                    new SqlParameter("@IMP_TOT1",compc.IMP_TOT1),
                    new SqlParameter("@IMP_TOT2",compc.IMP_TOT2),
                    new SqlParameter("@IMP_TOT3",compc.IMP_TOT3),
                    new SqlParameter("@IMP_TOT4",MyHelpers.parseToFloatRound(compc.IMP_TOT4,2)),
                    new SqlParameter("@DES_TOT",compc.DES_TOT),
                    new SqlParameter("@DES_FIN",compc.DES_FIN),
                    new SqlParameter("@TOT_IND",compc.TOT_IND),
                    new SqlParameter("@OBS_COND",compc.OBS_COND),
                    new SqlParameter("@CVE_OBS",compc.CVE_OBS),
                    new SqlParameter("@NUM_ALMA",compc.NUM_ALMA),
                    new SqlParameter("@ACT_CXP",compc.ACT_CXP),
                    new SqlParameter("@ACT_COI",compc.ACT_COI),
                    new SqlParameter("@ENLAZADO",compc.ENLAZADO),
                    new SqlParameter("@TIP_DOC_E",compc.TIP_DOC_E),
                    new SqlParameter("@NUM_MONED",compc.NUM_MONED),
                    new SqlParameter("@TIPCAMB",compc.TIPCAMB),
                    new SqlParameter("@NUM_PAGOS",compc.NUM_PAGOS),
                    new SqlParameter("@FECHAELAB",compc.FECHAELAB),
                    new SqlParameter("@SERIE",compc.SERIE),
                    new SqlParameter("@FOLIO",compc.FOLIO),
                    new SqlParameter("@CTLPOL",compc.CTLPOL),
                    new SqlParameter("@ESCFD",compc.ESCFD),
                    new SqlParameter("@CONTADO",compc.CONTADO),
                    new SqlParameter("@BLOQ",compc.BLOQ),
                    new SqlParameter("@DES_FIN_PORC",compc.DES_FIN_PORC),
                    new SqlParameter("@DES_TOT_PORC",compc.DES_TOT_PORC),
                    new SqlParameter("@IMPORTE",MyHelpers.parseToFloatRound(compc.IMPORTE,2)),
                    new SqlParameter("@TIP_DOC_ANT",compc.TIP_DOC_ANT),
                    new SqlParameter("@DOC_ANT",compc.DOC_ANT),
                    new SqlParameter("@TIP_DOC_SIG",(compc.TIP_DOC_SIG == null)? DBNull.Value: (object)compc.TIP_DOC_SIG),
                    new SqlParameter("@DOC_SIG",(compc.DOC_SIG == null)? DBNull.Value: (object)compc.DOC_SIG),
                };
                int res = this.connectionSql.nonQuery(sql, values);
                // Success means the count returned by nonQuery is at least one; a count of zero
                // also yields false.
                hecho = (res >= 1);
            }
            catch (Exception ex)
            {
                // The caller only sees false; the exception details go nowhere but the console.
                Console.WriteLine("Error: {0}", ex);
            }
            return hecho;
        }

        /// <summary>
        /// guarda la partida de la compra
        /// </summary>
        public bool save(PAR_COMPC parCompc, string uuid)
        {
            // Same failure rule as the header save: any exception leaves this false.
            bool hecho = false;
            try
            {
                String sql = this.querySavePar();
                // The @UUID value fills the PAR_UUID column, as the column list in querySavePar
                // shows. Each nullable field, from MAN_IEPS to DESCR_ART, is swapped for
                // DBNull.Value so that a null is inserted rather than the parameter being dropped.
                List<IDataParameter> values = new List<IDataParameter>()
                {
                    new SqlParameter("@UUID",uuid),
                    new SqlParameter("@CVE_DOC",parCompc.CVE_DOC),
                    new SqlParameter("@NUM_PAR",parCompc.NUM_PAR),
                    new SqlParameter("@CVE_ART",parCompc.CVE_ART),
                    new SqlParameter("@CANT",parCompc.CANT),
                    new SqlParameter("@PXR",parCompc.PXR),
                    new SqlParameter("@PREC",parCompc.PREC),
                    new SqlParameter("@COST",parCompc.COST),
                    new SqlParameter("@IMPU1",parCompc.IMPU1),
                    new SqlParameter("@IMPU2",parCompc.IMPU2),
                    new SqlParameter("@IMPU3",parCompc.IMPU3),
                    new SqlParameter("@IMPU4",parCompc.IMPU4),
                    new SqlParameter("@IMP1APLA",parCompc.IMP1APLA),
                    new SqlParameter("@IMP2APLA",parCompc.IMP2APLA),
                    new SqlParameter("@IMP3APLA",parCompc.IMP3APLA),
                    new SqlParameter("@IMP4APLA",parCompc.IMP4APLA),
                    new SqlParameter("@TOTIMP1",parCompc.TOTIMP1),
                    new SqlParameter("@TOTIMP2",parCompc.TOTIMP2),
                    new SqlParameter("@TOTIMP3",parCompc.TOTIMP3),
                    new SqlParameter("@TOTIMP4",parCompc.TOTIMP4),
                    new SqlParameter("@DESCU",parCompc.DESCU),
                    new SqlParameter("@ACT_INV",parCompc.ACT_INV),
                    new SqlParameter("@TIP_CAM",parCompc.TIP_CAM),
                    new SqlParameter("@UNI_VENTA",parCompc.UNI_VENTA),
                    new SqlParameter("@TIPO_ELEM",parCompc.TIPO_ELEM),
                    new SqlParameter("@TIPO_PROD",parCompc.TIPO_PROD),
                    new SqlParameter("@CVE_OBS",parCompc.CVE_OBS),
                    new SqlParameter("@REG_SERIE",parCompc.REG_SERIE),
                    new SqlParameter("@E_LTPD",parCompc.E_LTPD),
                    new SqlParameter("@FACTCONV",parCompc.FACTCONV),
                    new SqlParameter("@COST_DEV",parCompc.COST_DEV),
                    new SqlParameter("@NUM_ALM",parCompc.NUM_ALM),
                    new SqlParameter("@MINDIRECTO",parCompc.MINDIRECTO),
                    new SqlParameter("@NUM_MOV",parCompc.NUM_MOV),
                    new SqlParameter("@TOT_PARTIDA",parCompc.TOT_PARTIDA),
                    new SqlParameter("@MAN_IEPS",(parCompc.MAN_IEPS == null)? DBNull.Value: (object)parCompc.MAN_IEPS),
                    new SqlParameter("@APL_MAN_IMP",(parCompc.APL_MAN_IMP == null)? DBNull.Value: (object)parCompc.APL_MAN_IMP),
                    new SqlParameter("@CUOTA_IEPS",(parCompc.CUOTA_IEPS == null)? DBNull.Value:(object)parCompc.CUOTA_IEPS),
                    new SqlParameter("@APL_MAN_IEPS",(parCompc.APL_MAN_IEPS == null)? DBNull.Value: (object)parCompc.APL_MAN_IEPS),
                    new SqlParameter("@MTO_PORC",(parCompc.MTO_PORC == null)? DBNull.Value: (object)parCompc.MTO_PORC),
                    new SqlParameter("@MTO_CUOTA",(parCompc.MTO_CUOTA == null)? DBNull.Value: (object)parCompc.MTO_CUOTA),
                    new SqlParameter("@CVE_ESQ",parCompc.CVE_ESQ),
                    new SqlParameter("@DESCR_ART",(parCompc.DESCR_ART == null)? DBNull.Value: (object)parCompc.DESCR_ART),
                };
                int res = this.connectionSql.nonQuery(sql, values);
                // Same rule as the header: at least one affected row counts as saved.
                hecho = (res >= 1);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return hecho;
        }

        /// <summary>
        /// actualiza la existencia en el inventario
        /// </summary>
        private bool updateInve(PAR_COMPC partida)
        {
            // Like the saves, this starts at false, so if an exception is thrown before
            // updateExist returns, the method reports failure; the error only reaches the
            // console.
            bool hecho = false;
            try
            {
                // A fresh inventory repository is built for every line item, sharing this class's
                // connection.
                SqlMultiInveRepository inveRepository = new SqlMultiInveRepository(this.connectionSql);
                // Stock is read first, and the new absolute value is written next. For example, a
                // stored existence of 10 plus a CANT of 3 gives an EXIST of 13.
                float existe = inveRepository.getExist(partida.CVE_ART, partida.NUM_ALM);
                MULT inve = new MULT()
                {
                    CVE_ART = partida.CVE_ART,
                    EXIST = existe + partida.CANT,
                    CVE_ALM = partida.NUM_ALM
                };
                // The method's result is whatever updateExist reports.
                hecho = inveRepository.updateExist(inve);
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("Error: {0}", ex));
            }
            return hecho;
        }

        /// <summary>
        /// Builds the header INSERT. The column list and the VALUES list are matched by position,
        /// so a column added to one list must be added to the other at the same place.
        /// </summary>
        private String querySave()
        {
            string sql = string.Empty;
            // The table name is spliced into the SQL text because identifiers cannot be passed as
            // parameters; only values travel as parameters.
            string table = FormatTableDatabase.getTableErp("COMPC");
            sql += string.Format(@"INSERT INTO {0}(UUID,TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,SU_REFER,FECHA_DOC,FECHA_REC,FECHA_PAG,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,TOT_IND,OBS_COND,CVE_OBS,NUM_ALMA,ACT_CXP,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,SERIE,FOLIO,CTLPOL,ESCFD,CONTADO,BLOQ,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG)", table);
            // This text is appended straight after the closing parenthesis of the column list,
            // which T-SQL accepts without a space.
            sql += @"VALUES (@UUID,@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@SU_REFER,@FECHA_DOC,@FECHA_REC,@FECHA_PAG,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@TOT_IND,@OBS_COND,@CVE_OBS,@NUM_ALMA,@ACT_CXP,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@SERIE,@FOLIO,@CTLPOL,@ESCFD,@CONTADO,@BLOQ,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG)";
            return sql;
        }

        /// <summary>
        /// Builds the line-item INSERT in three pieces: the table and an opening parenthesis, the
        /// column list that closes it, and the VALUES list in the same order.
        /// </summary>
        private String querySavePar()
        {
            string sql = string.Empty;
            string table = FormatTableDatabase.getTableErp("PAR_COMPC");
            sql += string.Format(@"INSERT INTO {0}(",table);
            // The first column is PAR_UUID, while its placeholder is @UUID. Renaming either one
            // breaks the match with the parameters built in the line-item save.
            sql += @"PAR_UUID,CVE_DOC,NUM_PAR,CVE_ART,CANT,PXR,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESCU,ACT_INV,TIP_CAM,UNI_VENTA,TIPO_ELEM,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,FACTCONV,COST_DEV,NUM_ALM,MINDIRECTO,NUM_MOV,TOT_PARTIDA,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART)";
            sql += @"VALUES(@UUID,@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXR,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESCU,@ACT_INV,@TIP_CAM,@UNI_VENTA,@TIPO_ELEM,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@FACTCONV,@COST_DEV,@NUM_ALM,@MINDIRECTO,@NUM_MOV,@TOT_PARTIDA,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART)";
            return sql;
        }
    }
}
