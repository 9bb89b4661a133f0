/*
 * Stores, cancels and reads invoice header rows in the FACTD table through an ISqlConnectionDB
 * that runs parameterized statements. Each public method pairs with a private query builder that
 * resolves the physical table name through FormatTableDatabase.getTableSae and returns SQL text
 * with @-named placeholders; the public method then binds values to those names. save and
 * documentHasStatusCancel catch every exception and report false, while cancel lets exceptions
 * reach the caller. getAllEstatus runs on a SqlConnectionDB it creates itself, not on the
 * connection held by the instance.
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
    /// Repository for FACTD rows. Instances hold no state besides the connection, so one instance
    /// can serve repeated calls.
    /// </summary>
    public class SqlFACTDRepository : IFACTDRepository
    {
        /// <summary>
        /// Executes every statement except the listing in getAllEstatus. It is set once in the
        /// constructor and is never null afterwards.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null argument, or no argument at all, falls back to a new SqlConnectionDB. Callers can
        /// pass their own ISqlConnectionDB to swap the database access layer.
        /// </summary>
        public SqlFACTDRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Inserts one FACTD row and returns true when the database reports at least one affected
        /// row. Any exception is caught and written to the console, so the caller only sees false
        /// and never the cause.
        /// </summary>
        public bool save(FACTD factd)
        {
            bool saved = false;
            try
            {
                string sql = querySave();


                // Each parameter name must match a placeholder in querySave. A placeholder with no
                // matching parameter makes the insert fail, and that failure then shows up only as
                // a false return.
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@TIP_DOC", factd.TIP_DOC));
                parameters.Add(new SqlParameter("@CVE_DOC", factd.CVE_DOC));
                parameters.Add(new SqlParameter("@CVE_CLPV", factd.CVE_CLPV));
                parameters.Add(new SqlParameter("@STATUS", factd.STATUS));
                parameters.Add(new SqlParameter("@CVE_VEND", factd.CVE_VEND));
                // Nullable fields are replaced with DBNull.Value, because a SqlParameter whose
                // value is a plain null is not sent to the database. Without the replacement the
                // insert fails instead of storing NULL.
                parameters.Add(new SqlParameter("@CVE_PEDI", factd.CVE_PEDI ?? (object)DBNull.Value));
                // Several dates are sent as strings made by ToShortDateString, so their text
                // follows the current culture's short date format and carries no time of day. The
                // server converts that text back to a date.
                parameters.Add(new SqlParameter("@FECHA_DOC", factd.FECHA_DOC.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_ENT", factd.FECHA_ENT.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_VEN", factd.FECHA_VEN.ToShortDateString()));
                // FECHA_CANCELA is bound as its own value, or DBNull when absent, and is not
                // turned into a short date string like the three dates above.
                parameters.Add(new SqlParameter("@FECHA_CANCELA", factd.FECHA_CANCELA ?? (object)DBNull.Value));
                // Some amounts go through MyHelpers.parseToFloatRound with 2 as the second
                // argument before binding, while others are bound exactly as stored on the entity.
                parameters.Add(new SqlParameter("@CAN_TOT", MyHelpers.parseToFloatRound(factd.CAN_TOT, 2)));
                parameters.Add(new SqlParameter("@IMP_TOT1", MyHelpers.parseToFloatRound(factd.IMP_TOT1, 2)));
                parameters.Add(new SqlParameter("@IMP_TOT2", factd.IMP_TOT2));
                parameters.Add(new SqlParameter("@IMP_TOT3", factd.IMP_TOT3));
                parameters.Add(new SqlParameter("@IMP_TOT4", MyHelpers.parseToFloatRound(factd.IMP_TOT4, 2)));
                parameters.Add(new SqlParameter("@DES_TOT", MyHelpers.parseToFloatRound(factd.DES_TOT, 2)));
                parameters.Add(new SqlParameter("@DES_FIN", factd.DES_FIN));
                parameters.Add(new SqlParameter("@COM_TOT", MyHelpers.parseToFloatRound(factd.COM_TOT, 2)));
                parameters.Add(new SqlParameter("@CONDICION", factd.CONDICION));
                parameters.Add(new SqlParameter("@CVE_OBS", factd.CVE_OBS));
                parameters.Add(new SqlParameter("@NUM_ALMA", factd.NUM_ALMA));
                parameters.Add(new SqlParameter("@ACT_CXC", factd.ACT_CXC));
                parameters.Add(new SqlParameter("@ACT_COI", factd.ACT_COI));
                parameters.Add(new SqlParameter("@ENLAZADO", factd.ENLAZADO));
                parameters.Add(new SqlParameter("@TIP_DOC_E", factd.TIP_DOC_E));
                parameters.Add(new SqlParameter("@NUM_MONED", factd.NUM_MONED));
                parameters.Add(new SqlParameter("@TIPCAMB", factd.TIPCAMB));
                parameters.Add(new SqlParameter("@NUM_PAGOS", factd.NUM_PAGOS));
                parameters.Add(new SqlParameter("@FECHAELAB", factd.FECHAELAB));
                parameters.Add(new SqlParameter("@PRIMERPAGO", factd.PRIMERPAGO));
                parameters.Add(new SqlParameter("@RFC", factd.RFC));
                parameters.Add(new SqlParameter("@CTLPOL", factd.CTLPOL));
                parameters.Add(new SqlParameter("@ESCFD", factd.ESCFD));
                parameters.Add(new SqlParameter("@AUTORIZA", factd.AUTORIZA));
                parameters.Add(new SqlParameter("@SERIE", factd.SERIE));
                parameters.Add(new SqlParameter("@FOLIO", factd.FOLIO));
                parameters.Add(new SqlParameter("@AUTOANIO", factd.AUTOANIO));
                parameters.Add(new SqlParameter("@DAT_ENVIO", factd.DAT_ENVIO));
                parameters.Add(new SqlParameter("@CONTADO", factd.CONTADO));
                parameters.Add(new SqlParameter("@DAT_MOSTR", factd.DAT_MOSTR));
                parameters.Add(new SqlParameter("@CVE_BITA", factd.CVE_BITA));
                parameters.Add(new SqlParameter("@BLOQ", factd.BLOQ));
                parameters.Add(new SqlParameter("@FORMAENVIO", factd.FORMAENVIO));
                parameters.Add(new SqlParameter("@DES_FIN_PORC", factd.DES_FIN_PORC));
                parameters.Add(new SqlParameter("@DES_TOT_PORC", factd.DES_TOT_PORC));
                parameters.Add(new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(factd.IMPORTE, 2)));
                parameters.Add(new SqlParameter("@COM_TOT_PORC", factd.COM_TOT_PORC));
                parameters.Add(new SqlParameter("@METODODEPAGO", factd.METODODEPAGO));
                parameters.Add(new SqlParameter("@NUMCTAPAGO", factd.NUMCTAPAGO));
                parameters.Add(new SqlParameter("@TIP_DOC_ANT", factd.TIP_DOC_ANT ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@DOC_ANT", factd.DOC_ANT ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@TIP_DOC_SIG", factd.TIP_DOC_SIG ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@DOC_SIG", factd.DOC_SIG ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@UUID", factd.UUID ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@VERSION_SINC", factd.VERSION_SINC));
                parameters.Add(new SqlParameter("@FORMADEPAGOSAT", factd.FORMADEPAGOSAT ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@USO_CFDI", factd.USO_CFDI ?? (object)DBNull.Value));

                // Returns the affected-row count reported by the connection. A single-row INSERT
                // normally reports 1 when it succeeds.
                int rows = connectionSql.nonQuery(sql, parameters);

                // Stays false unless the statement ran and touched a row. An exception thrown
                // anywhere above skips this line and leaves the initial false.
                saved = rows >= 1;
            }
            catch(Exception e)
            {
                // The exception is only printed, so nothing reaches the caller beyond the false
                // return value.
                Console.WriteLine("Error: {0}", e);
            }

            return saved;
        }

        /// <summary>
        /// Marks the document with key cveDoc as cancelled, stamping the given date as the cancel
        /// date. It returns false when no row matches the key. Unlike save, it has no try/catch, so
        /// database errors propagate to the caller.
        /// </summary>
        public bool cancel(string cveDoc, DateTime dateOfServer)
        {
            bool cancel = false;
            string sql = queryCancel();
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", cveDoc));
            // "C" is the same code that documentHasStatusCancel checks for and that
            // queryGetAllEstatus shows as 'Cancelada'. Changing it here breaks both of those.
            parameters.Add(new SqlParameter("@STATUS", "C"));
            // The date is sent as a culture-formatted short date string, as in save, so any time
            // part of dateOfServer is dropped.
            parameters.Add(new SqlParameter("@FECHA_CANCELA", dateOfServer.ToShortDateString()));
            // If more than one row shares the key, all of them are updated and the result is still
            // true.
            int rows = connectionSql.nonQuery(sql, parameters);
            cancel = rows >= 1;

            return cancel;
        }

        /// <summary>
        /// Lists invoices joined with client and salesperson data, ordered by CVE_DOC. The callback
        /// passed to query runs once per result row, builds a FACTD from it and appends it to a
        /// local list. That list is returned, and it is empty when no rows match.
        /// </summary>
        public IEnumerable<FACTD> getAllEstatus()
        {
            string sql = queryGetAllEstatus();
            List<FACTD> facturas = new List<FACTD>();


            // This call uses a freshly built SqlConnectionDB instead of the connectionSql field,
            // so a connection injected through the constructor plays no part in this method.
            SqlConnectionDB sqlConnection = new SqlConnectionDB();

            // Every property assigned below is read by column name from the current row through
            // the reader extension helpers.
            sqlConnection.query(sql, (dataReader) => {

                FACTD factura = new FACTD();
                factura.TIP_DOC = dataReader.parseToString("TIP_DOC");
                factura.CVE_DOC = dataReader.parseToString("CVE_DOC");
                factura.CVE_CLPV = dataReader.parseToString("CVE_CLPV");
                factura.STATUS = dataReader.parseToString("STATUS");
                factura.CVE_VEND = dataReader.parseToString("CVE_VEND");
                factura.CVE_PEDI = dataReader.parseToString("CVE_PEDI");
                factura.FECHA_DOC = dataReader.parseToDate("FECHA_DOC");
                factura.FECHA_ENT = dataReader.parseToDate("FECHA_ENT");
                factura.FECHA_VEN = dataReader.parseToDate("FECHA_VEN");
                factura.FECHA_CANCELA = dataReader.parseToDate("FECHA_CANCELA");
                factura.CAN_TOT = dataReader.parseToFloat("CAN_TOT");
                factura.IMP_TOT1 = dataReader.parseToFloat("IMP_TOT1");
                factura.IMP_TOT2 = dataReader.parseToFloat("IMP_TOT2");
                factura.IMP_TOT3 = dataReader.parseToFloat("IMP_TOT3");
                factura.IMP_TOT4 = dataReader.parseToFloat("IMP_TOT4");
                factura.DES_TOT = dataReader.parseToFloat("DES_TOT");
                factura.DES_FIN = dataReader.parseToFloat("DES_FIN");
                factura.COM_TOT = dataReader.parseToFloat("COM_TOT");
                factura.CONDICION = dataReader.parseToString("CONDICION");
                factura.CVE_OBS = dataReader.parseToInt("CVE_OBS");
                factura.NUM_ALMA = dataReader.parseToInt("NUM_ALMA");
                factura.ACT_CXC = dataReader.parseToString("ACT_CXC");
                factura.ACT_COI = dataReader.parseToString("ACT_COI");
                factura.ENLAZADO = dataReader.parseToString("ENLAZADO");
                factura.TIP_DOC_E = dataReader.parseToString("TIP_DOC_E");
                factura.NUM_MONED = dataReader.parseToInt("NUM_MONED");
                factura.TIPCAMB = dataReader.parseToInt("TIPCAMB");
                factura.NUM_PAGOS = dataReader.parseToInt("NUM_PAGOS");
                factura.FECHAELAB = dataReader.parseToDate("FECHAELAB");
                factura.PRIMERPAGO = dataReader.parseToFloat("PRIMERPAGO");
                factura.RFC = dataReader.parseToString("RFC");
                factura.CTLPOL = dataReader.parseToInt("CTLPOL");
                factura.ESCFD = dataReader.parseToString("ESCFD");
                factura.AUTORIZA = dataReader.parseToInt("AUTORIZA");
                factura.SERIE = dataReader.parseToString("SERIE");
                factura.FOLIO = dataReader.parseToInt("FOLIO");
                factura.AUTOANIO = dataReader.parseToString("AUTOANIO");
                factura.DAT_ENVIO = dataReader.parseToInt("DAT_ENVIO");
                factura.CONTADO = dataReader.parseToString("CONTADO");
                factura.DAT_MOSTR = dataReader.parseToInt("DAT_MOSTR");
                factura.CVE_BITA = dataReader.parseToInt("CVE_BITA");
                factura.BLOQ = dataReader.parseToString("BLOQ");
                factura.FORMAENVIO = dataReader.parseToString("FORMAENVIO");
                factura.DES_FIN_PORC = dataReader.parseToFloat("DES_FIN_PORC");
                factura.DES_TOT_PORC = dataReader.parseToFloat("DES_TOT_PORC");
                factura.IMPORTE = dataReader.parseToFloat("IMPORTE");
                factura.COM_TOT_PORC = dataReader.parseToFloat("COM_TOT_PORC");
                factura.METODODEPAGO = dataReader.parseToString("METODODEPAGO");
                factura.NUMCTAPAGO = dataReader.parseToString("NUMCTAPAGO");
                factura.TIP_DOC_ANT = dataReader.parseToString("TIP_DOC_ANT");
                factura.DOC_ANT = dataReader.parseToString("DOC_ANT");
                factura.TIP_DOC_SIG = dataReader.parseToString("TIP_DOC_SIG");
                factura.DOC_SIG = dataReader.parseToString("DOC_SIG");
                factura.UUID = dataReader.parseToString("UUID");
                factura.VERSION_SINC = dataReader.parseToDate("VERSION_SINC");
                factura.FORMADEPAGOSAT = dataReader.parseToString("FORMADEPAGOSAT");
                factura.USO_CFDI = dataReader.parseToString("USO_CFDI");
                // ESTATUS and NOMBRE_CLIENTE are not FACTD table columns. They are the computed
                // CASE label and the client-name alias produced by queryGetAllEstatus.
                factura.ESTATUS = dataReader.parseToString("ESTATUS");
                factura.NOMBRE_CLIENTE = dataReader.parseToString("NOMBRE_CLIENTE");


                facturas.Add(factura);
            });

            return facturas;
        }

        /// <summary>
        /// Returns true when a row with key cveDoc has STATUS exactly "C". It returns false when
        /// there is no such row, the status is anything else, or any exception occurs.
        /// </summary>
        public bool documentHasStatusCancel(string cveDoc)
        {
            bool statusCancel = false;
            
            try
            {
                string sql = queryStatusDocument();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_DOC", cveDoc));
                // The callback runs once per returned row. If several rows came back, any single
                // "C" row is enough to make the result true.
                connectionSql.query(sql, (dataReader) => {
                    string status = dataReader.parseToString("STATUS");

                    // The comparison is exact and case-sensitive, so a value such as "c" does not
                    // count as cancelled.
                    if (status.Equals("C"))
                    {
                        statusCancel = true;
                    }
                }, parameters);
            }
            catch (Exception e)
            {
                Console.WriteLine(String.Format("Ex: {0}", e));
                // Exceptions, including any thrown while reading a row, are logged and then
                // reported as "not cancelled".
                statusCancel = false;
            }

            return statusCancel;
        }

        //---------------------------------------------- query --------------------------------

        private string queryCancel()
        {
            // Builds the UPDATE used by cancel. The table name is placed into the text with
            // String.Format, and the other values stay as parameters.
            string sql = "";
            string tableFcatd = FormatTableDatabase.getTableSae("FACTD");
            sql += String.Format("UPDATE {0} SET STATUS=@STATUS,FECHA_CANCELA=@FECHA_CANCELA WHERE CVE_DOC=@CVE_DOC", tableFcatd);

            return sql;
        }

        /// <summary>
        /// Builds the listing query for getAllEstatus.
        /// </summary>
        private string queryGetAllEstatus()
        {

            string tableFACTD = FormatTableDatabase.getTableSae("FACTD");
            string tableCLIE = FormatTableDatabase.getTableSae("CLIE");
            string tableVEND = FormatTableDatabase.getTableSae("VEND");

            string sql = "";
            // The CASE maps status codes to labels: E becomes Emitida, O becomes Original and C
            // becomes Cancelada. Any other code has no ELSE branch, so ESTATUS comes back NULL for
            // it.
            sql += "SELECT TIP_DOC, CVE_DOC, F.CVE_CLPV, F.CVE_VEND,(C.NOMBRE)AS NOMBRE_CLIENTE, CASE WHEN F.STATUS = 'E' THEN 'Emitida' WHEN F.STATUS = 'O' THEN 'Original' ";
            sql += "WHEN F.STATUS = 'C' THEN 'Cancelada' END ESTATUS, ";
            sql += "CVE_PEDI, FECHA_DOC, F.FECHA_CANCELA, CAN_TOT, IMP_TOT4, DES_TOT, CONDICION, F.CVE_OBS, IMPORTE, V.NOMBRE ";
            sql += String.Format("FROM {0} F ", tableFACTD);
            // INNER JOIN drops any invoice whose CVE_CLPV has no matching CLAVE in the client
            // table. For example, an invoice with an unknown client key does not appear in the
            // list at all.
            sql += String.Format("INNER JOIN {0} C ON C.CLAVE = F.CVE_CLPV ", tableCLIE);
            // LEFT JOIN keeps invoices whose salesperson key has no match or is NULL. Their
            // salesperson columns then come back NULL.
            sql += String.Format("LEFT JOIN {0} V ON V.CVE_VEND = F.CVE_VEND ", tableVEND);
            sql += "ORDER BY CVE_DOC ";
            

            return sql;


        }


        

        /// <summary>
        /// Builds the INSERT used by save.
        /// </summary>
        private string querySave()
        {
            string sql = "";
            string tableFcatd = FormatTableDatabase.getTableSae("FACTD");
            // The column list and the VALUES list are positional, so they must stay in the same
            // order. Each @name must also exist in the parameter list built by save. Adding a
            // column means editing all three places together.
            sql += String.Format("INSERT INTO {0}(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,CVE_VEND,CVE_PEDI,FECHA_DOC,FECHA_ENT,FECHA_VEN,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,COM_TOT,CONDICION,CVE_OBS,NUM_ALMA,ACT_CXC,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,PRIMERPAGO,RFC,CTLPOL,ESCFD,AUTORIZA,SERIE,FOLIO,AUTOANIO,DAT_ENVIO,CONTADO,DAT_MOSTR,CVE_BITA,BLOQ,FORMAENVIO,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,COM_TOT_PORC,METODODEPAGO,NUMCTAPAGO,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,UUID,VERSION_SINC,FORMADEPAGOSAT,USO_CFDI) ", tableFcatd);
            sql += "VALUES(@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@CVE_VEND,@CVE_PEDI,@FECHA_DOC,@FECHA_ENT,@FECHA_VEN,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@COM_TOT,@CONDICION,@CVE_OBS,@NUM_ALMA,@ACT_CXC,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@PRIMERPAGO,@RFC,@CTLPOL,@ESCFD,@AUTORIZA,@SERIE,@FOLIO,@AUTOANIO,@DAT_ENVIO,@CONTADO,@DAT_MOSTR,@CVE_BITA,@BLOQ,@FORMAENVIO,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@COM_TOT_PORC,@METODODEPAGO,@NUMCTAPAGO,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,@UUID,@VERSION_SINC,@FORMADEPAGOSAT,@USO_CFDI)";

            return sql;
        }


        /// <summary>
        /// Builds the single-column lookup that documentHasStatusCancel runs for one document key.
        /// </summary>
        private string queryStatusDocument()
        {
            string sql = "";
            string tableFacted = FormatTableDatabase.getTableSae("FACTD");

            // Only STATUS is selected, which is the one column the reading callback asks for.
            sql += String.Format("SELECT STATUS FROM {0} WHERE CVE_DOC = @CVE_DOC", tableFacted);

            return sql;
        }
    }
}
