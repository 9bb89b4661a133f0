/*
 * Writes a parsed XmlFactR document to the database: one INSERT for the FACTR header, one INSERT
 * per PAR_FACTR line, and after each line a stock decrement for that article and warehouse. The
 * public save(XmlFactR) drives the other methods in that order and chains their boolean results
 * with &&, so the first failure stops every later call. The per-row save overloads bind named
 * SqlParameters to the INSERT texts built by querySave and querySavePar. They run those inserts on
 * the shared ISqlConnectionDB, which updateInve also hands to a SqlMultiInveRepository. Exceptions
 * inside the row methods are caught and printed, so callers only see false.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Data;

namespace Model.Concrete
{
    public class SqlXmlFactRRepository : IXmlFactRRepository
    {
        /// <summary>
        /// Connection wrapper received in the constructor. Both INSERT methods use it, and so does
        /// every SqlMultiInveRepository that updateInve creates.
        /// </summary>
        ISqlConnectionDB connectionSql;
        public SqlXmlFactRRepository(ISqlConnectionDB connectionSql)
        {
            this.connectionSql = connectionSql;
        }
        /// <summary>
        /// Returns true only if the header insert, every line insert and every stock update report
        /// success. With an empty Partidas the result is the header insert's result alone.
        /// </summary>
        public bool save(XmlFactR remision)
        {
            Boolean result = true;
            // The header's RUUID column gets the document UUID itself, while each line gets a
            // position-prefixed form of it below.
            result = result && save(remision.Header, remision.UUID);
            // Line counter that becomes 1 on the first pass, used only to make each line's
            // PAR_UUID distinct.
            int i = 0;
            foreach (PAR_FACTR partida in remision.Partidas)
            {
                i += 1;
                // PAR_UUID is the 1-based position concatenated in front of the document UUID: for
                // UUID "ABC" the second line gets "2ABC". Because && short-circuits, once result
                // is false neither this save nor updateInve runs for this or any later line,
                // though the loop keeps iterating. Rows already inserted are not removed by this
                // method.
                result = result && save(partida, ""+i+remision.UUID) ;
                // Stock is decremented only after the line's insert succeeded, so a line that
                // failed to insert never reaches updateInve.
                result = result && updateInve(partida);
            }

            return result;
        }

        /// <summary>
        /// Inserts the header row with uuid in RUUID. Returns true when nonQuery reports at least
        /// one affected row. Any exception, whether from reading the entity or from the database,
        /// is printed and yields false.
        /// </summary>
        public bool save(FACTR fact, string uuid)
        {
            bool result = false;
            try
            {
                String sql = querySave();
                // Parameter names must match the @ placeholders in querySave. SqlClient binds them
                // by name, so list order does not matter, but a missing or misspelled name makes
                // the command fail.
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new System.Data.SqlClient.SqlParameter("@RUUID", uuid));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TIP_DOC", fact.TIP_DOC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_DOC", fact.CVE_DOC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_CLPV", fact.CVE_CLPV));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@STATUS", fact.STATUS));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DAT_MOSTR", fact.DAT_MOSTR));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_VEND", fact.CVE_VEND));
                // Nullable fields are swapped for DBNull.Value because a SqlParameter whose Value
                // is null is treated as not supplied, and the INSERT would then fail. The same
                // pattern repeats for FECHA_CANCELA, the previous and next document links, UUID,
                // FORMADEPAGOSAT and USO_CFDI.
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_PEDI", fact.CVE_PEDI==null?(object)DBNull.Value:fact.CVE_PEDI));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@FECHA_DOC", fact.FECHA_DOC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@FECHA_ENT", fact.FECHA_ENT));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@FECHA_VEN", fact.FECHA_VEN));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@FECHA_CANCELA", fact.FECHA_CANCELA==null?(object)DBNull.Value:fact.FECHA_CANCELA));
                // Only CAN_TOT, IMP_TOT1, IMP_TOT4, COM_TOT and IMPORTE pass through
                // MyHelpers.parseToFloatRound with argument 2. The other amounts are bound as
                // stored on the entity.
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CAN_TOT", MyHelpers.parseToFloatRound(fact.CAN_TOT, 2)));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMP_TOT1", MyHelpers.parseToFloatRound(fact.IMP_TOT1, 2)));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMP_TOT2", fact.IMP_TOT2));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMP_TOT3", fact.IMP_TOT3));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMP_TOT4", MyHelpers.parseToFloatRound(fact.IMP_TOT4, 2)));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DES_TOT", fact.DES_TOT));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DES_FIN", fact.DES_FIN));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@COM_TOT", MyHelpers.parseToFloatRound(fact.COM_TOT, 2)));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CONDICION", fact.CONDICION));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_OBS", fact.CVE_OBS));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@NUM_ALMA", fact.NUM_ALMA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@ACT_CXC", fact.ACT_CXC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@ACT_COI", fact.ACT_COI));

                parameters.Add(new System.Data.SqlClient.SqlParameter("@ENLAZADO", fact.ENLAZADO));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TIP_DOC_E", fact.TIP_DOC_E));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@NUM_MONED", fact.NUM_MONED));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TIPCAMB", fact.TIPCAMB));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@NUM_PAGOS", fact.NUM_PAGOS));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@FECHAELAB", fact.FECHAELAB));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@PRIMERPAGO", fact.PRIMERPAGO));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@RFC", fact.RFC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CTLPOL", fact.CTLPOL));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@ESCFD", fact.ESCFD));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@AUTORIZA", fact.AUTORIZA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@SERIE", fact.SERIE));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@FOLIO", fact.FOLIO));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@AUTOANIO", fact.AUTOANIO));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DAT_ENVIO", fact.DAT_ENVIO));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CONTADO", fact.CONTADO));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_BITA", fact.CVE_BITA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@BLOQ", fact.BLOQ));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@FORMAENVIO", fact.FORMAENVIO));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DES_FIN_PORC", fact.DES_FIN_PORC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DES_TOT_PORC", fact.DES_TOT_PORC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(fact.IMPORTE, 2)));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@COM_TOT_PORC", fact.COM_TOT_PORC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@METODODEPAGO", fact.METODODEPAGO));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@NUMCTAPAGO", fact.NUMCTAPAGO));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TIP_DOC_ANT", fact.TIP_DOC_ANT==null?(object)DBNull.Value:fact.TIP_DOC_ANT));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DOC_ANT", fact.DOC_ANT==null?(object)DBNull.Value:fact.DOC_ANT));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TIP_DOC_SIG", fact.TIP_DOC_SIG==null?(object)DBNull.Value:fact.TIP_DOC_SIG));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DOC_SIG", fact.DOC_SIG==null?(object)DBNull.Value:fact.DOC_SIG));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@UUID", fact.UUID==null?(object)DBNull.Value:fact.UUID));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@VERSION_SINC", fact.VERSION_SINC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@FORMADEPAGOSAT", fact.FORMADEPAGOSAT == null ? (object)DBNull.Value : fact.FORMADEPAGOSAT));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@USO_CFDI", fact.USO_CFDI == null ? (object)DBNull.Value : fact.USO_CFDI));
                int respuesta = connectionSql.nonQuery(sql, parameters);

                result = respuesta >= 1;
            }
            catch (Exception e)
            {
                // The exception is only written to the console. result keeps its initial false, so
                // the chain in save(XmlFactR) stops here.
                Console.WriteLine("Error: {0}", e);
            }
            return result;
        }
        /// <summary>
        /// Inserts one line row with uuid as PAR_UUID, using the same success rule and the same
        /// catch-and-print handling as the header save.
        /// </summary>
        public bool save(Model.Entities.PAR_FACTR partida, string uuid)
        {
            bool result = false;
            try
            {
                String sql = querySavePar();
                List<IDataParameter> parameters = new List<IDataParameter>();
                // uuid here is the position-prefixed key built by save(XmlFactR), not the document
                // UUID. partida.UUID is bound separately further down.
                parameters.Add(new System.Data.SqlClient.SqlParameter("@PAR_UUID", uuid));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_DOC", partida.CVE_DOC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@NUM_PAR", partida.NUM_PAR));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_ART", partida.CVE_ART));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CANT", partida.CANT));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@PXS", partida.PXS));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@PREC", partida.PREC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@COST", partida.COST));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMPU1", partida.IMPU1));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMPU2", partida.IMPU2));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMPU3", partida.IMPU3));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMPU4", partida.IMPU4));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMP1APLA", partida.IMP1APLA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMP2APLA", partida.IMP2APLA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMP3APLA", partida.IMP3APLA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMP4APLA", partida.IMP4APLA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TOTIMP1", partida.TOTIMP1));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TOTIMP2", partida.TOTIMP2));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TOTIMP3", partida.TOTIMP3));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TOTIMP4", partida.TOTIMP4));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DESC1", partida.DESC1));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DESC2", partida.DESC2));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DESC3", partida.DESC3));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@COMI", partida.COMI));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@APAR", partida.APAR));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@ACT_INV", partida.ACT_INV));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@NUM_ALM", partida.NUM_ALM));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@POLIT_APLI", partida.POLIT_APLI));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TIP_CAM", partida.TIP_CAM));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@UNI_VENTA", partida.UNI_VENTA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TIPO_PROD", partida.TIPO_PROD));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_OBS", partida.CVE_OBS));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@REG_SERIE", partida.REG_SERIE));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@E_LTPD", partida.E_LTPD));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TIPO_ELEM", partida.TIPO_ELEM));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@NUM_MOV", partida.NUM_MOV));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@TOT_PARTIDA", partida.TOT_PARTIDA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@IMPRIMIR", partida.IMPRIMIR));

                parameters.Add(new System.Data.SqlClient.SqlParameter("@MAN_IEPS", partida.MAN_IEPS));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@APL_MAN_IMP", partida.APL_MAN_IMP));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CUOTA_IEPS", partida.CUOTA_IEPS));
                // Among the line fields, only APL_MAN_IEPS, DESCR_ART and UUID are converted to
                // DBNull.Value when null. Every other value goes straight into its parameter.
                parameters.Add(new System.Data.SqlClient.SqlParameter("@APL_MAN_IEPS", partida.APL_MAN_IEPS == null ? (object)DBNull.Value : partida.APL_MAN_IEPS));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@MTO_PORC", partida.MTO_PORC));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@MTO_CUOTA", partida.MTO_CUOTA));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_ESQ", partida.CVE_ESQ));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@DESCR_ART", partida.DESCR_ART == null ? (object)DBNull.Value : partida.DESCR_ART));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@UUID", partida.UUID == null ? (object)DBNull.Value : partida.UUID));
                parameters.Add(new System.Data.SqlClient.SqlParameter("@VERSION_SINC", partida.VERSION_SINC));
                int respuesta = connectionSql.nonQuery(sql, parameters);

                result = respuesta >= 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
            }
            return result;
        }
        /// <summary>
        /// Sets the line's article stock in its warehouse to the current existence minus the line
        /// quantity: with 10 in stock and CANT 3, updateExist receives EXIST 7. On success the
        /// return value is whatever updateExist reports.
        /// </summary>
        bool updateInve(PAR_FACTR partida)
        {
            // result starts true. Any exception, in getExist or in updateExist, turns it into
            // false, so the document save stops.
            bool result = true;
            try
            {
                // A new repository is built for every line, but it shares this class's
                // connectionSql.
                SqlMultiInveRepository multiInveRepository = new SqlMultiInveRepository(connectionSql);
                float existenciaResu = multiInveRepository.getExist(partida.CVE_ART, partida.NUM_ALM);
                // EXIST carries an absolute new value computed here rather than a quantity to
                // subtract, so it depends on the getExist read just above.
                MULT mult = new MULT
                {
                    CVE_ART = partida.CVE_ART,
                    EXIST = existenciaResu - partida.CANT,
                    CVE_ALM = partida.NUM_ALM

                };
                result = multiInveRepository.updateExist(mult);
            }
            catch (System.Exception e)
            {
                Console.WriteLine(string.Format("Error: {0}", e));
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Builds the header INSERT for the table name that FormatTableDatabase.getTableErp returns
        /// for FACTR. The column list and the VALUES list pair up by position, so a new column
        /// needs an entry in both strings at the same place and a matching parameter in save(FACTR,
        /// string).
        /// </summary>
        string querySave()
        {
            String datos = "";
            string table = FormatTableDatabase.getTableErp("FACTR");
            datos += string.Format("INSERT INTO {0}(RUUID,TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,DAT_MOSTR,CVE_VEND,CVE_PEDI,FECHA_DOC,FECHA_ENT,FECHA_VEN,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,COM_TOT,CONDICION,CVE_OBS,NUM_ALMA,ACT_CXC,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,PRIMERPAGO,RFC,CTLPOL,ESCFD,AUTORIZA,SERIE,FOLIO,AUTOANIO,DAT_ENVIO,CONTADO,CVE_BITA,BLOQ,FORMAENVIO,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,COM_TOT_PORC,METODODEPAGO,NUMCTAPAGO,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,UUID,VERSION_SINC,FORMADEPAGOSAT,USO_CFDI)", table);
            datos += "VALUES(@RUUID,@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@DAT_MOSTR,@CVE_VEND,@CVE_PEDI,@FECHA_DOC,@FECHA_ENT,@FECHA_VEN,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@COM_TOT,@CONDICION,@CVE_OBS,@NUM_ALMA,@ACT_CXC,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@PRIMERPAGO,@RFC,@CTLPOL,@ESCFD,@AUTORIZA,@SERIE,@FOLIO,@AUTOANIO,@DAT_ENVIO,@CONTADO,@CVE_BITA,@BLOQ,@FORMAENVIO,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@COM_TOT_PORC,@METODODEPAGO,@NUMCTAPAGO,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,@UUID,@VERSION_SINC,@FORMADEPAGOSAT,@USO_CFDI)";
            return datos;
        }
        string querySavePar()
        {
            String datos = "";
            // Builds the line INSERT the same way for PAR_FACTR. Its placeholders must stay
            // aligned with the column list and with the parameters added in save(PAR_FACTR,
            // string).
            string table = FormatTableDatabase.getTableErp("PAR_FACTR");
            datos += string.Format("INSERT INTO {0}", table);
            datos += "(PAR_UUID,CVE_DOC,NUM_PAR,CVE_ART,CANT,PXS,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESC1,DESC2,DESC3,COMI,APAR,ACT_INV,NUM_ALM,POLIT_APLI,TIP_CAM,UNI_VENTA,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,TIPO_ELEM,NUM_MOV,TOT_PARTIDA,IMPRIMIR,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART,UUID,VERSION_SINC)";
            datos += "VALUES(@PAR_UUID,@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXS,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESC1,@DESC2,@DESC3,@COMI,@APAR,@ACT_INV,@NUM_ALM,@POLIT_APLI,@TIP_CAM,@UNI_VENTA,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@TIPO_ELEM,@NUM_MOV,@TOT_PARTIDA,@IMPRIMIR,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART,@UUID,@VERSION_SINC)";
            return datos;
        }
    }
}
