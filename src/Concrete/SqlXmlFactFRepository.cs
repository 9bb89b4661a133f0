/*
 * Persists an invoice read from XML. It inserts the header row, then each line row, and after each
 * line it lowers the article's warehouse stock and stamps its last-sale date. save(XmlFactF)
 * drives this sequence by calling the header and line overloads of save and then updateInve. The
 * two insert overloads take their SQL from querySave and querySavePar and bind one SqlParameter
 * per placeholder. All database work goes through the single injected ISqlConnectionDB, which is
 * also handed to the inventory repository. Each step catches its own exceptions, writes them to
 * the console and reports failure as false instead of throwing.
 */
using System;
using System.Collections.Generic;
using Model.Abstract;
using System.Data;
using System.Data.SqlClient;
using Model.Entities;
using FirebirdSql.Data.FirebirdClient;
using Model.Helpers;

namespace Model.Concrete
{
    /// <summary>
    /// Implements IXmlFactFRepository on top of the ISqlConnectionDB abstraction, writing to ERP
    /// tables whose names are resolved at query-build time.
    /// </summary>
    public class SqlXmlFactFRepository : IXmlFactFRepository
    {
        /// <summary>
        /// Shared connection used by every insert here and by the SqlMultiInveRepository created in
        /// updateInve, so all writes for one invoice go through the same object.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        public SqlXmlFactFRepository(ISqlConnectionDB connectionSql)
        {
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Saves a whole invoice and returns true only if the header insert, every line insert and
        /// every stock update report success. Because each step is chained with &amp;&amp;, the
        /// first false stops all later steps. For example, if the header fails, no lines are
        /// inserted and no stock is touched. With an empty Partidas list, the result is just the
        /// header result.
        /// </summary>
        public bool save(XmlFactF factura)
        {
            bool response = true;

            //AGREGAR FACTURA
            response = response && this.save(factura.Header, factura.UUID);

            //AGREGAR PARTIDAS
            int numMovRemision = 0;
            // Lines are processed in list order, and each line is inserted before its stock
            // update.
            foreach (PAR_FACTF partida in factura.Partidas)
            {
                // The counter is incremented before use, so the first line gets 1, the second 2,
                // and so on.
                numMovRemision ++;
                // int + string concatenates, so the line key is the position followed by the
                // invoice UUID. For example, position 2 with UUID "ABC" gives "2ABC", which keeps
                // line keys distinct within one invoice.
                response = response && this.save(partida, numMovRemision +factura.UUID);
                // Runs only if everything so far succeeded. If this line's insert failed, its
                // stock is not reduced.
                response = response && this.updateInve(partida);
            }

            return response;
        }

        /// <summary>
        /// Inserts one header row keyed by uuid and returns true when nonQuery reports at least one
        /// affected row. Any exception, including one from building the query, is caught and turned
        /// into false.
        /// </summary>
        public bool save(FACTF fact, string uuid)
        {
            bool confirmSave = false;

            try
            {
                // Parameter names below must match the @ placeholders produced by querySave, one
                // for one.
                string query = querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();            
                parameters.Add(new SqlParameter("@FUUID", uuid));
                parameters.Add(new SqlParameter("@TIP_DOC", fact.TIP_DOC));
                parameters.Add(new SqlParameter("@CVE_DOC", fact.CVE_DOC));
                parameters.Add(new SqlParameter("@CVE_CLPV", fact.CVE_CLPV));
                parameters.Add(new SqlParameter("@STATUS", fact.STATUS));
                parameters.Add(new SqlParameter("@DAT_MOSTR", fact.DAT_MOSTR));
                parameters.Add(new SqlParameter("@CVE_VEND", fact.CVE_VEND));
                // A null reference is swapped for DBNull.Value, because ADO.NET treats a parameter
                // whose value is null as not supplied, while DBNull sends SQL NULL.
                parameters.Add(new SqlParameter("@CVE_PEDI", fact.CVE_PEDI != null ? fact.CVE_PEDI : (object)DBNull.Value));
                // Dates are sent as strings from ToShortDateString, which follows the current
                // culture's short date pattern and drops the time, so the database has to convert
                // that text back into a date.
                parameters.Add(new SqlParameter("@FECHA_DOC", fact.FECHA_DOC.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_ENT", fact.FECHA_ENT.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_VEN", fact.FECHA_VEN.ToShortDateString()));
                // Casting to object before ?? lets a null FECHA_CANCELA become DBNull.Value, while
                // a value that is present is passed through boxed.
                parameters.Add(new SqlParameter("@FECHA_CANCELA", (object)fact.FECHA_CANCELA ?? DBNull.Value));
                // Amount fields such as CAN_TOT, IMP_TOT1, IMP_TOT4 and IMPORTE go through
                // MyHelpers.parseToFloatRound with 2; the other amount fields are passed as they
                // are.
                parameters.Add(new SqlParameter("@CAN_TOT", MyHelpers.parseToFloatRound(fact.CAN_TOT, 2)));
                parameters.Add(new SqlParameter("@IMP_TOT1", MyHelpers.parseToFloatRound(fact.IMP_TOT1, 2)));
                parameters.Add(new SqlParameter("@IMP_TOT2", fact.IMP_TOT2));
                parameters.Add(new SqlParameter("@IMP_TOT3", fact.IMP_TOT3));
                parameters.Add(new SqlParameter("@IMP_TOT4", MyHelpers.parseToFloatRound(fact.IMP_TOT4, 2)));
                parameters.Add(new SqlParameter("@DES_TOT", fact.DES_TOT));
                parameters.Add(new SqlParameter("@DES_FIN", fact.DES_FIN));
                parameters.Add(new SqlParameter("@COM_TOT", fact.COM_TOT));
                parameters.Add(new SqlParameter("@CONDICION", fact.CONDICION));
                parameters.Add(new SqlParameter("@CVE_OBS", fact.CVE_OBS));
                parameters.Add(new SqlParameter("@NUM_ALMA", fact.NUM_ALMA));
                parameters.Add(new SqlParameter("@ACT_CXC", fact.ACT_CXC));
                parameters.Add(new SqlParameter("@ACT_COI", fact.ACT_COI));
                parameters.Add(new SqlParameter("@ENLAZADO", fact.ENLAZADO));
                parameters.Add(new SqlParameter("@TIP_DOC_E", fact.TIP_DOC_E));
                parameters.Add(new SqlParameter("@NUM_MONED", fact.NUM_MONED));
                parameters.Add(new SqlParameter("@TIPCAMB", fact.TIPCAMB));
                parameters.Add(new SqlParameter("@NUM_PAGOS", fact.NUM_PAGOS));
                parameters.Add(new SqlParameter("@FECHAELAB", fact.FECHAELAB));
                parameters.Add(new SqlParameter("@PRIMERPAGO", fact.PRIMERPAGO));
                parameters.Add(new SqlParameter("@RFC", fact.RFC));
                parameters.Add(new SqlParameter("@CTLPOL", fact.CTLPOL));
                parameters.Add(new SqlParameter("@ESCFD", fact.ESCFD));
                parameters.Add(new SqlParameter("@AUTORIZA", fact.AUTORIZA));
                parameters.Add(new SqlParameter("@SERIE", fact.SERIE));
                parameters.Add(new SqlParameter("@FOLIO", fact.FOLIO));
                parameters.Add(new SqlParameter("@AUTOANIO", fact.AUTOANIO));
                parameters.Add(new SqlParameter("@DAT_ENVIO", fact.DAT_ENVIO));
                parameters.Add(new SqlParameter("@CONTADO", fact.CONTADO));
                parameters.Add(new SqlParameter("@CVE_BITA", fact.CVE_BITA));
                parameters.Add(new SqlParameter("@BLOQ", fact.BLOQ));
                parameters.Add(new SqlParameter("@FORMAENVIO", fact.FORMAENVIO));
                parameters.Add(new SqlParameter("@DES_FIN_PORC", fact.DES_FIN_PORC));
                parameters.Add(new SqlParameter("@DES_TOT_PORC", fact.DES_TOT_PORC));
                parameters.Add(new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(fact.IMPORTE, 2)));
                parameters.Add(new SqlParameter("@COM_TOT_PORC", fact.COM_TOT_PORC));
                parameters.Add(new SqlParameter("@METODODEPAGO", fact.METODODEPAGO));
                parameters.Add(new SqlParameter("@NUMCTAPAGO", fact.NUMCTAPAGO));
                parameters.Add(new SqlParameter("@TIP_DOC_ANT", fact.TIP_DOC_ANT != null ? fact.TIP_DOC_ANT : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@DOC_ANT", fact.DOC_ANT != null ? fact.DOC_ANT : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@TIP_DOC_SIG", fact.TIP_DOC_SIG != null ? fact.TIP_DOC_SIG : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@DOC_SIG", fact.DOC_SIG != null ? fact.DOC_SIG : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@UUID", fact.UUID != null ? fact.UUID : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@VERSION_SINC", (object)fact.VERSION_SINC ?? DBNull.Value));
                parameters.Add(new SqlParameter("@FORMADEPAGOSAT", fact.FORMADEPAGOSAT != null ? fact.FORMADEPAGOSAT : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@USO_CFDI", fact.USO_CFDI != null ? fact.USO_CFDI : (object)DBNull.Value));

                // nonQuery receives the SQL and the parameter list together; its return value is
                // read as a count of affected rows.
                int response = connectionSql.nonQuery(query, parameters);

                // Zero rows counts as failure even without an exception.
                confirmSave = response >= 1;
            }
            catch (Exception ex)
            {
                // Errors are only written to the console; the caller sees nothing but the false
                // result.
                Console.WriteLine("Error: {0}", ex);
            }
            return confirmSave;
        }

        /// <summary>
        /// Inserts one invoice line under the key built by the caller. It follows the same pattern
        /// as the header save: parameters are named after querySavePar's placeholders, success
        /// means at least one affected row, and an exception yields false.
        /// </summary>
        public bool save(PAR_FACTF partida, string uuid)
        {
            bool confirmSave = false;

            try
            {
                string query = querySavePar();
                List<IDataParameter> parameters = new List<IDataParameter>();            
                // PAR_UUID receives the composed key (line position plus invoice UUID), not the
                // line's own UUID, which goes into @UUID below.
                parameters.Add(new SqlParameter("@PAR_UUID", uuid));
                parameters.Add(new SqlParameter("@CVE_DOC", partida.CVE_DOC));
                parameters.Add(new SqlParameter("@NUM_PAR", partida.NUM_PAR));
                parameters.Add(new SqlParameter("@CVE_ART", partida.CVE_ART));
                parameters.Add(new SqlParameter("@CANT", partida.CANT));
                parameters.Add(new SqlParameter("@PXS", partida.PXS));
                parameters.Add(new SqlParameter("@PREC", partida.PREC));
                parameters.Add(new SqlParameter("@COST", MyHelpers.parseToFloatRound(partida.COST, 2)));
                parameters.Add(new SqlParameter("@IMPU1", partida.IMPU1));
                parameters.Add(new SqlParameter("@IMPU2", partida.IMPU2));
                parameters.Add(new SqlParameter("@IMPU3", partida.IMPU3));
                parameters.Add(new SqlParameter("@IMPU4", partida.IMPU4));
                parameters.Add(new SqlParameter("@IMP1APLA", partida.IMP1APLA));
                parameters.Add(new SqlParameter("@IMP2APLA", partida.IMP2APLA));
                parameters.Add(new SqlParameter("@IMP3APLA", partida.IMP3APLA));
                parameters.Add(new SqlParameter("@IMP4APLA", partida.IMP4APLA));
                parameters.Add(new SqlParameter("@TOTIMP1", MyHelpers.parseToFloatRound(partida.TOTIMP1, 2)));
                parameters.Add(new SqlParameter("@TOTIMP2", partida.TOTIMP2));
                parameters.Add(new SqlParameter("@TOTIMP3", partida.TOTIMP3));
                parameters.Add(new SqlParameter("@TOTIMP4", MyHelpers.parseToFloatRound(partida.TOTIMP4, 2)));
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
                parameters.Add(new SqlParameter("@TOT_PARTIDA", MyHelpers.parseToFloatRound(partida.TOT_PARTIDA, 2)));
                parameters.Add(new SqlParameter("@IMPRIMIR", partida.IMPRIMIR));
                // Nullable text columns such as MAN_IEPS, APL_MAN_IEPS, DESCR_ART and UUID are
                // mapped to DBNull.Value when null, for the same reason as in the header save.
                parameters.Add(new SqlParameter("@MAN_IEPS", partida.MAN_IEPS != null ? partida.MAN_IEPS : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@APL_MAN_IMP", partida.APL_MAN_IMP));
                parameters.Add(new SqlParameter("@CUOTA_IEPS", partida.CUOTA_IEPS));
                parameters.Add(new SqlParameter("@APL_MAN_IEPS", partida.APL_MAN_IEPS != null ? partida.APL_MAN_IEPS : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@MTO_PORC", partida.MTO_PORC));
                parameters.Add(new SqlParameter("@MTO_CUOTA", partida.MTO_CUOTA));
                parameters.Add(new SqlParameter("@CVE_ESQ", partida.CVE_ESQ));
                parameters.Add(new SqlParameter("@DESCR_ART", partida.DESCR_ART != null ? partida.DESCR_ART : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@UUID", partida.UUID != null ? partida.UUID : (object)DBNull.Value));
                parameters.Add(new SqlParameter("@VERSION_SINC", partida.VERSION_SINC));

                // Uses the same shared connection as the header insert.
                int response = connectionSql.nonQuery(query, parameters);

                confirmSave = response >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return confirmSave;
        }

        /// <summary>
        /// Lowers the stored stock of the line's article in the line's warehouse by the line
        /// quantity and sets its last-sale date to today. It returns true only if both updates
        /// succeed. For example, a stock of 10 and CANT 3 writes 7. The new value comes from the
        /// stock read just before, so the read and the write are two separate calls.
        /// </summary>
        private bool updateInve(PAR_FACTF partida)
        {
            bool result = true;
            try
            {
                // A new inventory repository is built for each line, sharing this repository's
                // connection.
                SqlMultiInveRepository miSql = new SqlMultiInveRepository(this.connectionSql);
                //Obtenemos la existencia...
                float exist = miSql.getExist(partida.CVE_ART, partida.NUM_ALM);
                
                //Actualizar existencias
                MULT objMulti = new MULT
                {
                    CVE_ART = partida.CVE_ART,
                    EXIST = exist - partida.CANT,
                    FCH_ULTVTA = DateTime.Today,
                    CVE_ALM = partida.NUM_ALM
                };

                // Writes the recomputed stock through the MULT object built above.
                result = miSql.updateExist(objMulti);
                // The date update is on the left of &&, so it runs even when the stock update
                // returned false, and the result stays false if either one failed.
                result = miSql.updateFechaVenta(objMulti) && result;
            }
            catch (Exception ex)
            {
                // Any exception, for example from reading the stock, skips the remaining updates
                // and makes the result false.
                Console.WriteLine(string.Format("Error: {0}", ex));
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Builds the header INSERT. The column list and the VALUES list must stay in the same
        /// order and match the parameter names in save(FACTF, string), or values land in the wrong
        /// columns or the command fails.
        /// </summary>
        private string querySave()
        {
            string query = "";

            // The physical table name is resolved from the key "FACTFERP" through
            // FormatTableDatabase and inserted as text, because a table name cannot be passed as a
            // parameter.
            string nameTable = FormatTableDatabase.getTableErp("FACTFERP");

            query += string.Format("INSERT INTO {0}" +
                "(FUUID,TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,DAT_MOSTR,CVE_VEND,CVE_PEDI,FECHA_DOC,FECHA_ENT,FECHA_VEN,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,COM_TOT,CONDICION,CVE_OBS,NUM_ALMA,ACT_CXC,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,PRIMERPAGO,RFC,CTLPOL,ESCFD,AUTORIZA,SERIE,FOLIO,AUTOANIO,DAT_ENVIO,CONTADO,CVE_BITA,BLOQ,FORMAENVIO,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,COM_TOT_PORC,METODODEPAGO,NUMCTAPAGO,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,UUID,VERSION_SINC,FORMADEPAGOSAT,USO_CFDI)"
                , nameTable);

            // No space is needed before VALUES, since the closing parenthesis of the column list
            // already separates the tokens.
            query += "VALUES(@FUUID,@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@DAT_MOSTR,@CVE_VEND,@CVE_PEDI,@FECHA_DOC,@FECHA_ENT,@FECHA_VEN,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@COM_TOT,@CONDICION,@CVE_OBS,@NUM_ALMA,@ACT_CXC,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@PRIMERPAGO,@RFC,@CTLPOL,@ESCFD,@AUTORIZA,@SERIE,@FOLIO,@AUTOANIO,@DAT_ENVIO,@CONTADO,@CVE_BITA,@BLOQ,@FORMAENVIO,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@COM_TOT_PORC,@METODODEPAGO,@NUMCTAPAGO,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,@UUID,@VERSION_SINC,@FORMADEPAGOSAT,@USO_CFDI)";

            return query;
        }

        /// <summary>
        /// Builds the line INSERT in the same way as querySave. Its columns and placeholders must
        /// match the parameters added in save(PAR_FACTF, string).
        /// </summary>
        private string querySavePar()
        {
            string query = "";

            // The line table name is resolved from the key "PAR_FACTFERP".
            string nameTable = FormatTableDatabase.getTableErp("PAR_FACTFERP");
            query += string.Format("INSERT INTO {0}", nameTable);

            // The column order here sets the order the VALUES placeholders below must follow.
            query += "(PAR_UUID,CVE_DOC,NUM_PAR,CVE_ART,CANT,PXS,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESC1,DESC2,DESC3,COMI,APAR,ACT_INV,NUM_ALM,POLIT_APLI,TIP_CAM,UNI_VENTA,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,TIPO_ELEM,NUM_MOV,TOT_PARTIDA,IMPRIMIR,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART,UUID,VERSION_SINC)";

            // Every placeholder here needs a parameter of the same name in the line save,
            // otherwise execution fails with a missing parameter.
            query += "VALUES(@PAR_UUID,@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXS,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESC1,@DESC2,@DESC3,@COMI,@APAR,@ACT_INV,@NUM_ALM,@POLIT_APLI,@TIP_CAM,@UNI_VENTA,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@TIPO_ELEM,@NUM_MOV,@TOT_PARTIDA,@IMPRIMIR,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART,@UUID,@VERSION_SINC)";

            return query;
        }

    }
}
