/*
 * Writes a parsed invoice into two ERP tables and raises warehouse stock for each of its line
 * items. The entry point save(XmlFactD) inserts the header through save(FACTD, string), then for
 * each line inserts it through save(PAR_FACTD, string) and adds its quantity to stock through
 * updateInve. All of them use the injected connection, and the inserts take their SQL from
 * querySave or querySavePar, whose placeholder names must match the parameters added. Exceptions
 * are caught, written to the console and turned into a false result, and a false result keeps the
 * later steps from running.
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
    public class SqlXmlFactDRepository : IXmlFactDRepository
    {
        /// <summary>
        /// Connection used for every insert here, and also handed to the inventory repository that
        /// updateInve creates on each call.
        /// </summary>
        ISqlConnectionDB connectionSql;
        public SqlXmlFactDRepository(ISqlConnectionDB connectionSql)
        {
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns true only if the header, every line insert and every stock update report
        /// success; with an empty Partidas list only the header is written.
        /// </summary>
        public bool save(XmlFactD factura)
        {
            bool status = true;
            // The && short-circuits, so once status turns false no further save or updateInve call
            // is made; rows written before that point are left as they are.
            status = status && this.save(factura.Header,factura.UUID);
            int count = 0;
            // count numbers the lines from 1 in list order and is used only to build each line's
            // key, not taken from NUM_PAR.
            foreach (PAR_FACTD par in factura.Partidas) {
                count++;
                // int + string concatenates, so with UUID "abc" the first line gets "1abc", the
                // second "2abc"; reordering Partidas changes which key each line receives.
                status = status && this.save(par, count + factura.UUID);
                // Stock is updated right after each line is inserted, so a line whose insert fails
                // never touches inventory.
                status = status && this.updateInve(par);
            }
            return status;
        }

        /// <summary>
        /// Inserts one header row keyed by the uuid argument, which fills DUUID and is separate
        /// from factd.UUID. Returns true when at least one row is affected; any exception is logged
        /// and gives false.
        /// </summary>
        public bool save(FACTD factd, string uuid)
        {
            bool status = false;
            try
            {
                string query = querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();
                // Each parameter name must match a placeholder in querySave, otherwise the command
                // fails and this method returns false.
                parameters.Add(new SqlParameter("@DUUID",  uuid));
                parameters.Add(new SqlParameter("@TIP_DOC",  factd.TIP_DOC));
                parameters.Add(new SqlParameter("@CVE_DOC",  factd.CVE_DOC));
                parameters.Add(new SqlParameter("@CVE_CLPV",  factd.CVE_CLPV));
                parameters.Add(new SqlParameter("@STATUS",  factd.STATUS));
                parameters.Add(new SqlParameter("@CVE_VEND",  factd.CVE_VEND));
                // A null reference is replaced by DBNull.Value because ADO.NET only sends SQL NULL
                // for DBNull; a parameter whose Value is null counts as not supplied.
                parameters.Add(new SqlParameter("@CVE_PEDI", (object)factd.CVE_PEDI ?? DBNull.Value));
                // These three dates are sent as culture-dependent short date strings that the
                // server converts, while FECHA_CANCELA below is passed as a DateTime.
                parameters.Add(new SqlParameter("@FECHA_DOC",  factd.FECHA_DOC.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_ENT",  factd.FECHA_ENT.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_VEN",  factd.FECHA_VEN.ToShortDateString()));
                // The nullable date is unwrapped to its value, or sent as SQL NULL when it has
                // none.
                parameters.Add(new SqlParameter("@FECHA_CANCELA", factd.FECHA_CANCELA.HasValue ? (object)factd.FECHA_CANCELA.Value : DBNull.Value));
                // MyHelpers.parseToFloatRound with 2 is applied to CAN_TOT, IMP_TOT1, IMP_TOT4,
                // DES_TOT, COM_TOT and IMPORTE; the other numeric fields go through unchanged.
                parameters.Add(new SqlParameter("@CAN_TOT",  MyHelpers.parseToFloatRound(factd.CAN_TOT,2)));
                parameters.Add(new SqlParameter("@IMP_TOT1",  MyHelpers.parseToFloatRound(factd.IMP_TOT1,2)));
                parameters.Add(new SqlParameter("@IMP_TOT2",  factd.IMP_TOT2));
                parameters.Add(new SqlParameter("@IMP_TOT3",  factd.IMP_TOT3));
                parameters.Add(new SqlParameter("@IMP_TOT4",  MyHelpers.parseToFloatRound(factd.IMP_TOT4,2)));
                parameters.Add(new SqlParameter("@DES_TOT",  MyHelpers.parseToFloatRound(factd.DES_TOT,2)));
                parameters.Add(new SqlParameter("@DES_FIN",  factd.DES_FIN));
                parameters.Add(new SqlParameter("@COM_TOT",  MyHelpers.parseToFloatRound(factd.COM_TOT, 2)));
                parameters.Add(new SqlParameter("@CONDICION",  factd.CONDICION));
                parameters.Add(new SqlParameter("@CVE_OBS",  factd.CVE_OBS));
                parameters.Add(new SqlParameter("@NUM_ALMA",  factd.NUM_ALMA));
                parameters.Add(new SqlParameter("@ACT_CXC",  factd.ACT_CXC));
                parameters.Add(new SqlParameter("@ACT_COI",  factd.ACT_COI));
                parameters.Add(new SqlParameter("@ENLAZADO",  factd.ENLAZADO));
                parameters.Add(new SqlParameter("@TIP_DOC_E",  factd.TIP_DOC_E));
                parameters.Add(new SqlParameter("@NUM_MONED",  factd.NUM_MONED));
                parameters.Add(new SqlParameter("@TIPCAMB",  factd.TIPCAMB));
                parameters.Add(new SqlParameter("@NUM_PAGOS",  factd.NUM_PAGOS));
                parameters.Add(new SqlParameter("@FECHAELAB",  factd.FECHAELAB));
                parameters.Add(new SqlParameter("@PRIMERPAGO",  factd.PRIMERPAGO));
                parameters.Add(new SqlParameter("@RFC",  factd.RFC));
                parameters.Add(new SqlParameter("@CTLPOL",  factd.CTLPOL));
                parameters.Add(new SqlParameter("@ESCFD",  factd.ESCFD));
                parameters.Add(new SqlParameter("@AUTORIZA",  factd.AUTORIZA));
                parameters.Add(new SqlParameter("@SERIE",  factd.SERIE));
                parameters.Add(new SqlParameter("@FOLIO",  factd.FOLIO));
                parameters.Add(new SqlParameter("@AUTOANIO",  factd.AUTOANIO));
                parameters.Add(new SqlParameter("@DAT_ENVIO",  factd.DAT_ENVIO));
                parameters.Add(new SqlParameter("@CONTADO",  factd.CONTADO));
                parameters.Add(new SqlParameter("@DAT_MOSTR",  factd.DAT_MOSTR));
                parameters.Add(new SqlParameter("@CVE_BITA",  factd.CVE_BITA));
                parameters.Add(new SqlParameter("@BLOQ",  factd.BLOQ));
                parameters.Add(new SqlParameter("@FORMAENVIO",  factd.FORMAENVIO));
                parameters.Add(new SqlParameter("@DES_FIN_PORC",  factd.DES_FIN_PORC));
                parameters.Add(new SqlParameter("@DES_TOT_PORC",  factd.DES_TOT_PORC));
                parameters.Add(new SqlParameter("@IMPORTE",  MyHelpers.parseToFloatRound(factd.IMPORTE, 2)));
                parameters.Add(new SqlParameter("@COM_TOT_PORC",  factd.COM_TOT_PORC));
                parameters.Add(new SqlParameter("@METODODEPAGO",  factd.METODODEPAGO));
                parameters.Add(new SqlParameter("@NUMCTAPAGO",  factd.NUMCTAPAGO));
                parameters.Add(new SqlParameter("@TIP_DOC_ANT", (object)factd.TIP_DOC_ANT ?? DBNull.Value));
                parameters.Add(new SqlParameter("@DOC_ANT", (object)factd.DOC_ANT ?? DBNull.Value));
                parameters.Add(new SqlParameter("@TIP_DOC_SIG", (object)factd.TIP_DOC_SIG ?? DBNull.Value));
                parameters.Add(new SqlParameter("@DOC_SIG", (object)factd.DOC_SIG ?? DBNull.Value));
                parameters.Add(new SqlParameter("@UUID", (object)factd.UUID ?? DBNull.Value));
                parameters.Add(new SqlParameter("@VERSION_SINC", factd.VERSION_SINC));
                parameters.Add(new SqlParameter("@FORMADEPAGOSAT", (object)factd.FORMADEPAGOSAT ?? DBNull.Value));
                parameters.Add(new SqlParameter("@USO_CFDI", (object)factd.USO_CFDI ?? DBNull.Value));
                // nonQuery returns the number of affected rows, so a statement that runs but
                // inserts nothing still yields false.
                int rows = this.connectionSql.nonQuery(query, parameters);
                status = rows >= 1;
            }
            catch (Exception e)
            {
                // The exception is swallowed here, so the caller sees only the false result.
                Console.WriteLine("Error: {0}", e);
            }
            return status;
        }

        /// <summary>
        /// Inserts one line row whose PAR_UUID is the per-line key built by the caller; success and
        /// failure follow the same pattern as the header insert.
        /// </summary>
        public bool save(PAR_FACTD partida,string uuid)
        {
            bool status = false;
            try
            {
                string query = querySavePar();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@PAR_UUID", uuid));
                parameters.Add(new SqlParameter("@CVE_DOC",  partida.CVE_DOC));
                parameters.Add(new SqlParameter("@NUM_PAR",  partida.NUM_PAR));
                parameters.Add(new SqlParameter("@CVE_ART",  partida.CVE_ART));
                parameters.Add(new SqlParameter("@CANT",  partida.CANT));
                parameters.Add(new SqlParameter("@PXS",  partida.PXS));
                parameters.Add(new SqlParameter("@PREC",  partida.PREC));
                parameters.Add(new SqlParameter("@COST",  partida.COST));
                parameters.Add(new SqlParameter("@IMPU1",  partida.IMPU1));
                parameters.Add(new SqlParameter("@IMPU2",  partida.IMPU2));
                parameters.Add(new SqlParameter("@IMPU3",  partida.IMPU3));
                parameters.Add(new SqlParameter("@IMPU4",  partida.IMPU4));
                parameters.Add(new SqlParameter("@IMP1APLA",  partida.IMP1APLA));
                parameters.Add(new SqlParameter("@IMP2APLA",  partida.IMP2APLA));
                parameters.Add(new SqlParameter("@IMP3APLA",  partida.IMP3APLA));
                parameters.Add(new SqlParameter("@IMP4APLA",  partida.IMP4APLA));
                parameters.Add(new SqlParameter("@TOTIMP1",  partida.TOTIMP1));
                parameters.Add(new SqlParameter("@TOTIMP2",  partida.TOTIMP2));
                parameters.Add(new SqlParameter("@TOTIMP3",  partida.TOTIMP3));
                parameters.Add(new SqlParameter("@TOTIMP4",  partida.TOTIMP4));
                parameters.Add(new SqlParameter("@DESC1",  partida.DESC1));
                parameters.Add(new SqlParameter("@DESC2",  partida.DESC2));
                parameters.Add(new SqlParameter("@DESC3",  partida.DESC3));
                parameters.Add(new SqlParameter("@COMI",  partida.COMI));
                parameters.Add(new SqlParameter("@APAR",  partida.APAR));
                parameters.Add(new SqlParameter("@ACT_INV",  partida.ACT_INV));
                parameters.Add(new SqlParameter("@NUM_ALM",  partida.NUM_ALM));
                parameters.Add(new SqlParameter("@POLIT_APLI",  partida.POLIT_APLI));
                parameters.Add(new SqlParameter("@TIP_CAM",  partida.TIP_CAM));
                parameters.Add(new SqlParameter("@UNI_VENTA",  partida.UNI_VENTA));
                parameters.Add(new SqlParameter("@TIPO_PROD",  partida.TIPO_PROD));
                parameters.Add(new SqlParameter("@CVE_OBS",  partida.CVE_OBS));
                parameters.Add(new SqlParameter("@REG_SERIE",  partida.REG_SERIE));
                parameters.Add(new SqlParameter("@E_LTPD",  partida.E_LTPD));
                parameters.Add(new SqlParameter("@TIPO_ELEM",  partida.TIPO_ELEM));
                parameters.Add(new SqlParameter("@NUM_MOV",  partida.NUM_MOV));
                parameters.Add(new SqlParameter("@TOT_PARTIDA",  partida.TOT_PARTIDA));
                parameters.Add(new SqlParameter("@IMPRIMIR",  partida.IMPRIMIR));
                // MAN_IEPS, APL_MAN_IEPS and DESCR_ART are the line's reference-typed fields that
                // may be null, and they become SQL NULL the same way as in the header.
                parameters.Add(new SqlParameter("@MAN_IEPS", (object)partida.MAN_IEPS ?? DBNull.Value));
                parameters.Add(new SqlParameter("@APL_MAN_IMP",  partida.APL_MAN_IMP));
                parameters.Add(new SqlParameter("@CUOTA_IEPS",  partida.CUOTA_IEPS));
                parameters.Add(new SqlParameter("@APL_MAN_IEPS", (object)partida.APL_MAN_IEPS ?? DBNull.Value));
                parameters.Add(new SqlParameter("@MTO_PORC",  partida.MTO_PORC));
                parameters.Add(new SqlParameter("@MTO_CUOTA",  partida.MTO_CUOTA));
                parameters.Add(new SqlParameter("@CVE_ESQ",  partida.CVE_ESQ));
                parameters.Add(new SqlParameter("@DESCR_ART", (object)partida.DESCR_ART ?? DBNull.Value));
                parameters.Add(new SqlParameter("@UUID", (object)partida.UUID ?? DBNull.Value));
                parameters.Add(new SqlParameter("@VERSION_SINC", partida.VERSION_SINC));
                int rows = this.connectionSql.nonQuery(query, parameters);
                status = rows >= 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
            }
            return status;
        }

        /// <summary>
        /// Adds the line's quantity to the stored stock of its article in its warehouse by reading
        /// the current value and writing back the sum.
        /// </summary>
        private bool updateInve(PAR_FACTD partida)
        {

            // Like the insert methods, this starts as false. An exception thrown before
            // updateExist returns therefore reports failure, so the caller stops.
            bool status = false;
            try
            {
                // A new repository is built on each call over the shared connection.
                SqlMultiInveRepository inveRepo = new SqlMultiInveRepository(this.connectionSql);
                float stockActual = inveRepo.getExist(partida.CVE_ART,partida.NUM_ALM);
                MULT inveArt = new MULT();
                inveArt.CVE_ART = partida.CVE_ART;
                // With 10 in stock and CANT 3 the stored value becomes 13; a negative CANT would
                // lower it. The read and the write are separate calls.
                inveArt.EXIST = stockActual + partida.CANT;
                inveArt.CVE_ALM = partida.NUM_ALM;
                status = inveRepo.updateExist(inveArt);
            }
            catch (Exception e) {
                Console.WriteLine(string.Format("Error: {0}", e));
            }
            return status;
        }

        /// <summary>
        /// Builds the header INSERT against the table name that FormatTableDatabase.getTableErp
        /// returns for "FACTDERP". Only the table name is formatted into the text, and every value
        /// travels as a parameter.
        /// </summary>
        private string querySave()
        {
            string sql = "";
            string table = FormatTableDatabase.getTableErp("FACTDERP");
            // The column list and the VALUES list must stay in the same order and count, because
            // SQL pairs them by position and not by name.
            sql += string.Format("INSERT INTO {0}(DUUID,TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,CVE_VEND,CVE_PEDI,FECHA_DOC,FECHA_ENT,FECHA_VEN,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,COM_TOT,CONDICION,CVE_OBS,NUM_ALMA,ACT_CXC,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,PRIMERPAGO,RFC,CTLPOL,ESCFD,AUTORIZA,SERIE,FOLIO,AUTOANIO,DAT_ENVIO,CONTADO,DAT_MOSTR,CVE_BITA,BLOQ,FORMAENVIO,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,COM_TOT_PORC,METODODEPAGO,NUMCTAPAGO,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,UUID,VERSION_SINC,FORMADEPAGOSAT,USO_CFDI)",table);
            sql += "VALUES(@DUUID,@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@CVE_VEND,@CVE_PEDI,@FECHA_DOC,@FECHA_ENT,@FECHA_VEN,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@COM_TOT,@CONDICION,@CVE_OBS,@NUM_ALMA,@ACT_CXC,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@PRIMERPAGO,@RFC,@CTLPOL,@ESCFD,@AUTORIZA,@SERIE,@FOLIO,@AUTOANIO,@DAT_ENVIO,@CONTADO,@DAT_MOSTR,@CVE_BITA,@BLOQ,@FORMAENVIO,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@COM_TOT_PORC,@METODODEPAGO,@NUMCTAPAGO,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,@UUID,@VERSION_SINC,@FORMADEPAGOSAT,@USO_CFDI)";
            return sql;
        }

        /// <summary>
        /// Builds the line INSERT for the table that getTableErp resolves from "PAR_FACTDERP", with
        /// the same positional pairing of columns and placeholders.
        /// </summary>
        private string querySavePar()
        {
            string sql = "";
            string table = FormatTableDatabase.getTableErp("PAR_FACTDERP");
            // The column list is appended straight after the table name and VALUES straight after
            // its closing parenthesis; T-SQL accepts both without a space.
            sql += string.Format("INSERT INTO {0}",table);
            sql += "(PAR_UUID,CVE_DOC,NUM_PAR,CVE_ART,CANT,PXS,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESC1,DESC2,DESC3,COMI,APAR,ACT_INV,NUM_ALM,POLIT_APLI,TIP_CAM,UNI_VENTA,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,TIPO_ELEM,NUM_MOV,TOT_PARTIDA,IMPRIMIR,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART,UUID,VERSION_SINC)";
            sql += "VALUES(@PAR_UUID,@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXS,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESC1,@DESC2,@DESC3,@COMI,@APAR,@ACT_INV,@NUM_ALM,@POLIT_APLI,@TIP_CAM,@UNI_VENTA,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@TIPO_ELEM,@NUM_MOV,@TOT_PARTIDA,@IMPRIMIR,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART,@UUID,@VERSION_SINC)";
            return sql;
        }
    }
}
