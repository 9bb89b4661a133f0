/*
 * Reads remissions from the SAE table FACTR together with client and salesperson names, and
 * inserts a new remission header into FACTR. getRemisiones runs the statement built by createQuery
 * on the connection held by the instance and maps each row into a Remision. save resolves the
 * FACTR table name and calls querySave, which takes the INSERT text from queryInsert and binds one
 * parameter per column. Column names in queryInsert must stay in step with the parameter names
 * added in querySave.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlRemisionRepository : IRemisionRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// When no connection is passed a new SqlConnectionDB is created, so another
        /// ISqlConnectionDB implementation can be supplied instead.
        /// </summary>
        public SqlRemisionRepository(ISqlConnectionDB connectionSql = null)
        {            
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            
            this.connectionSql = connectionSql;
        }

        public IEnumerable<Remision> getRemisiones()
        {
            List<Remision> facturas = new List<Remision>();

            string sql = createQuery();

            connectionSql.query(sql, (dataReader) => 
            {
                Remision remision = new Remision();
                remision.Clave = MyHelpers.parseToString(dataReader, "CVE_DOC");
                remision.Tipo = MyHelpers.parseToString(dataReader, "TIP_DOC");
                remision.Cliente = MyHelpers.parseToString(dataReader, "CLIENTE");
                remision.NombreCliente = MyHelpers.parseToString(dataReader, "Nombre");
                remision.Estatus = MyHelpers.parseToString(dataReader, "Estatus");
                remision.SuPedido = MyHelpers.parseToString(dataReader, "su_pedido");
                remision.FechaElaboracion = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
                remision.FechaCancelacion = MyHelpers.parseToDate(dataReader, "FECHA_CANCELA");
                // In the entity, CAN_TOT fills Subtotal, IMP_TOT4 fills Iva and DES_TOT fills
                // Descuento.
                remision.Subtotal = MyHelpers.parseToFloat(dataReader, "CAN_TOT");
                remision.Iva = MyHelpers.parseToFloat(dataReader, "IMP_TOT4");
                remision.Descuento = MyHelpers.parseToFloat(dataReader, "DES_TOT");
                remision.Condicion = MyHelpers.parseToString(dataReader, "CONDICION");
                remision.ClaveObservacion = MyHelpers.parseToInt(dataReader, "CVE_OBS");
                remision.Importe = MyHelpers.parseToFloat(dataReader, "IMPORTE");
                remision.NombreVendedor = MyHelpers.parseToString(dataReader, "NOMBRE_VENDEDOR");
                facturas.Add(remision);
            }, null);

            return facturas;
        }

        public bool save(RemisionHeader remision)
        {
            bool result = false;

            int inserts = 0;
            string formattedTableFactR = FormatTableDatabase.getTableSae("FACTR");
            // A single insert runs, so the result is true exactly when that insert reports at
            // least one affected row.
            inserts += querySave(remision, formattedTableFactR);

            result = inserts >= 1;
            return result;
        }

        private int querySave(RemisionHeader remision, string tableFactR) {

            string sql = queryInsert(remision, tableFactR);

            List<IDataParameter> parameters = new List<IDataParameter>();

            // CVE_DOC gets CveDoc reformatted by setFormatClaveSae with a width argument of 20,
            // while FOLIO further down receives the raw CveDoc value.
            string clave = MyHelpers.setFormatClaveSae( remision.CveDoc.ToString(), 20 );
            parameters.Add(new SqlParameter("@TIP_DOC", remision.TipoDoc));
            parameters.Add(new SqlParameter("@CVE_DOC", clave));
            parameters.Add(new SqlParameter("@CVE_CLPV", remision.CvClpv));
            parameters.Add(new SqlParameter("@STATUS", remision.Status));
            parameters.Add(new SqlParameter("@DAT_MOSTR", remision.DatMostr));
            parameters.Add(new SqlParameter("@CVE_VEND", remision.CveVend));
            parameters.Add(new SqlParameter("@CVE_PEDI", remision.CvePedi));
            // The three dates are sent as ToShortDateString text, whose format follows the current
            // thread culture; the database must be able to read that form.
            parameters.Add(new SqlParameter("@FECHA_DOC", remision.FechaDoc.ToShortDateString()));
            parameters.Add(new SqlParameter("@FECHA_ENT", remision.FechaEnt.ToShortDateString()));
            parameters.Add(new SqlParameter("@FECHA_VEN", remision.FechaVen.ToShortDateString()));
            // The five amounts CAN_TOT, IMP_TOT1 to IMP_TOT4 and later IMPORTE pass through
            // parseToFloatRound with 2 as its second argument. DES_TOT, DES_FIN and COM_TOT are
            // bound as they are.
            parameters.Add(new SqlParameter("@CAN_TOT", MyHelpers.parseToFloatRound(remision.CanTotal,2)));
            parameters.Add(new SqlParameter("@IMP_TOT1", MyHelpers.parseToFloatRound(remision.ImpTot1,2)));
            parameters.Add(new SqlParameter("@IMP_TOT2", MyHelpers.parseToFloatRound(remision.ImpTot2,2)));
            parameters.Add(new SqlParameter("@IMP_TOT3", MyHelpers.parseToFloatRound(remision.ImpTot3,2)));
            parameters.Add(new SqlParameter("@IMP_TOT4", MyHelpers.parseToFloatRound(remision.ImpTot4,2)));
            parameters.Add(new SqlParameter("@DES_TOT", remision.DesTot));
            parameters.Add(new SqlParameter("@DES_FIN", remision.DesFin));
            parameters.Add(new SqlParameter("@COM_TOT", remision.ComTot));
            parameters.Add(new SqlParameter("@CONDICION", remision.Condicion));
            parameters.Add(new SqlParameter("@CVE_OBS", remision.CveObs));
            parameters.Add(new SqlParameter("@NUM_ALMA", remision.NumAlma));
            parameters.Add(new SqlParameter("@ACT_CXC", remision.ActCxc));
            parameters.Add(new SqlParameter("@ACT_COI", remision.ActCoi));
            parameters.Add(new SqlParameter("@ENLAZADO", remision.Enlazado));
            parameters.Add(new SqlParameter("@TIP_DOC_E", remision.TipDocE));
            parameters.Add(new SqlParameter("@NUM_MONED", remision.NumMoneda));
            parameters.Add(new SqlParameter("@TIPCAMB", remision.TipCamb));
            parameters.Add(new SqlParameter("@NUM_PAGOS", remision.NumPagos));
            // FECHAELAB is formatted through toFormatSAE, unlike the other dates, which use
            // ToShortDateString.
            parameters.Add(new SqlParameter("@FECHAELAB", MyHelpers.toFormatSAE(remision.FechaElab)));
            parameters.Add(new SqlParameter("@PRIMERPAGO", remision.PrimerPago));
            parameters.Add(new SqlParameter("@RFC", remision.Rfc));
            parameters.Add(new SqlParameter("@CTLPOL", remision.CtlPol));
            parameters.Add(new SqlParameter("@ESCFD", remision.Escfd));
            parameters.Add(new SqlParameter("@AUTORIZA", remision.Autoriza));
            parameters.Add(new SqlParameter("@SERIE", remision.Serie));
            parameters.Add(new SqlParameter("@FOLIO", remision.CveDoc ));
            parameters.Add(new SqlParameter("@AUTOANIO", remision.AutoAnio));
            parameters.Add(new SqlParameter("@DAT_ENVIO", remision.DatEnvio));
            parameters.Add(new SqlParameter("@CONTADO", remision.Contado));
            parameters.Add(new SqlParameter("@CVE_BITA", remision.CveBita));
            parameters.Add(new SqlParameter("@BLOQ", remision.Bloq));
            parameters.Add(new SqlParameter("@FORMAENVIO", remision.FormaEnvio));
            parameters.Add(new SqlParameter("@DES_FIN_PORC", remision.DesFinPorc));
            parameters.Add(new SqlParameter("@DES_TOT_PORC", remision.DesTotPorc));
            parameters.Add(new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(remision.Importe,2)));
            parameters.Add(new SqlParameter("@COM_TOT_PORC", remision.ComTotPorc));
            parameters.Add(new SqlParameter("@METODODEPAGO", remision.MetodoPago));
            parameters.Add(new SqlParameter("@NUMCTAPAGO", remision.NumCtaPago));
            
            int result = connectionSql.nonQuery(sql, parameters);

            return result;
        }

        /// <summary>
        /// The CASE in this query turns STATUS, ENLAZADO and TIP_DOC_E into a text status. STATUS
        /// 'C' yields 'Cancelada' whatever the other columns hold, and STATUS 'E' with ENLAZADO 'O'
        /// yields 'Emitida' for any TIP_DOC_E. Any combination not listed, such as STATUS 'O' with
        /// ENLAZADO 'O' and TIP_DOC_E 'X', gives NULL.
        /// </summary>
        private string createQuery()
        {
            string fact = FormatTableDatabase.getTableSae("FACTR");
            string clie = FormatTableDatabase.getTableSae("CLIE");
            string vend = FormatTableDatabase.getTableSae("VEND");

            // The INNER JOIN drops remissions whose CVE_CLPV has no matching client row. The LEFT
            // JOIN keeps remissions without a salesperson, leaving NOMBRE_VENDEDOR null. Rows are
            // sorted by CVE_DOC. For example, STATUS 'O', ENLAZADO 'P' and TIP_DOC_E 'D' give
            // 'Dev.Parc.'.
            string sql = "SELECT TIP_DOC, CVE_DOC, F.CVE_CLPV,F.CVE_CLPV CLIENTE,(C.NOMBRE)NOMBRE, "+
                            "CASE WHEN F.STATUS = 'E' AND ENLAZADO = 'O'  THEN 'Emitida' "+
                            "WHEN F.STATUS = 'O' AND ENLAZADO = 'O' AND TIP_DOC_E = 'O' THEN 'Original'  "+
                            "WHEN F.STATUS = 'O' AND ENLAZADO = 'O' AND TIP_DOC_E = 'R' THEN 'Original' "+
                            "WHEN F.STATUS = 'C'  THEN 'Cancelada' "+
                            "WHEN F.STATUS = 'E' AND ENLAZADO = 'T' AND TIP_DOC_E = 'D' THEN 'Devuelta'  "+
                            "WHEN F.STATUS = 'O' AND ENLAZADO = 'T' AND TIP_DOC_E = 'D' THEN 'Devuelta'    "+
                            "WHEN F.STATUS = 'E' AND ENLAZADO = 'P' AND TIP_DOC_E = 'D' THEN 'Dev.Parc.' "+
                            "WHEN F.STATUS = 'O' AND ENLAZADO = 'P' AND TIP_DOC_E = 'D' THEN 'Dev.Parc.'   "+
                            "END ESTATUS," +
                            "CVE_PEDI Su_pedido, FECHA_DOC, F.FECHA_CANCELA, CAN_TOT, IMP_TOT4, DES_TOT, CONDICION, F.CVE_OBS, IMPORTE, V.NOMBRE AS NOMBRE_VENDEDOR " +
                            string.Format("FROM {0} F INNER JOIN {1} C ON C.CLAVE = F.CVE_CLPV ",fact,clie) +
                            string.Format("LEFT JOIN {0} V ON V.CVE_VEND = F.CVE_VEND ",vend) +
                            "ORDER BY CVE_DOC";

            return sql;
        }

        /// <summary>
        /// The column list and the VALUES list name the same 48 columns in the same order, and each
        /// placeholder has a matching parameter in querySave. Adding a column means adding it to
        /// both lists here and a parameter there. Every piece ends in a comma or parenthesis, so
        /// joining them without spaces still forms valid SQL.
        /// </summary>
        private string queryInsert(RemisionHeader remision, string tableFactR) {
            string sql = "";

            sql += string.Format("INSERT INTO {0}(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,DAT_MOSTR,CVE_VEND,CVE_PEDI,FECHA_DOC,FECHA_ENT,FECHA_VEN,CAN_TOT,",tableFactR);
            sql += "IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,COM_TOT,CONDICION,CVE_OBS,NUM_ALMA,ACT_CXC,ACT_COI,";
            sql += "ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,PRIMERPAGO,RFC,CTLPOL,ESCFD,AUTORIZA,SERIE,FOLIO,AUTOANIO,DAT_ENVIO,";
            sql += "CONTADO,CVE_BITA,BLOQ,FORMAENVIO,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,COM_TOT_PORC,METODODEPAGO,NUMCTAPAGO) VALUES(@TIP_DOC, @CVE_DOC, @CVE_CLPV, @STATUS, @DAT_MOSTR, @CVE_VEND, @CVE_PEDI,";
            sql += "@FECHA_DOC, @FECHA_ENT, @FECHA_VEN, @CAN_TOT, @IMP_TOT1, @IMP_TOT2, @IMP_TOT3, @IMP_TOT4, @DES_TOT, @DES_FIN, @COM_TOT, @CONDICION, @CVE_OBS, @NUM_ALMA, @ACT_CXC, @ACT_COI,";
            sql += "@ENLAZADO, @TIP_DOC_E, @NUM_MONED, @TIPCAMB, @NUM_PAGOS, @FECHAELAB, @PRIMERPAGO, @RFC, @CTLPOL, @ESCFD, @AUTORIZA, @SERIE, @FOLIO, @AUTOANIO, @DAT_ENVIO,";
            sql += "@CONTADO, @CVE_BITA, @BLOQ, @FORMAENVIO, @DES_FIN_PORC, @DES_TOT_PORC, @IMPORTE, @COM_TOT_PORC, @METODODEPAGO, @NUMCTAPAGO)";

            return sql;
        }
    }
}
