/*
 * Reads, inserts and updates invoice rows of the FACTF table and maps each row to a FACTF entity.
 * Each public method takes its SQL from a query builder, which resolves table names through
 * FormatTableDatabase.getTableSae. It binds values as SqlParameter objects and runs the SQL
 * through an ISqlConnectionDB. Reads use query with a per-row callback: rows go through
 * readFactura into a list or set a single local result. Writes use nonQuery and report true only
 * when the affected-row count is at least one. The write and lookup methods print exceptions to
 * the console and return false or an empty string instead; getAllEstatus and getBy have no
 * try/catch.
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
    public class SqlFACTFRepository : IFACTFRepository
    {
        /// <summary>
        /// Used by save, cancel, getTipoDocumentoEnlazado, documentHasStatusCancel and both update
        /// methods. getAllEstatus and getBy create their own SqlConnectionDB instead, so a
        /// connection passed to the constructor does not reach those two reads.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// Passing nothing or null falls back to a new SqlConnectionDB, so the field is never null
        /// after construction.
        /// </summary>
        public SqlFACTFRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns one FACTF per joined invoice row, with ESTATUS filled from the label computed in
        /// queryGetAllEstatus. An empty table gives an empty list. With no try/catch here, an
        /// exception thrown by query reaches the caller.
        /// </summary>
        public IEnumerable<FACTF> getAllEstatus()
        {
            var query = this.queryGetAllEstatus();
            var facturas = new List<FACTF>();
            // This local shadows the field. The callback runs once per row and appends a freshly
            // filled FACTF.
            var connectionSql = new SqlConnectionDB();
            // The listing query has no placeholders, so null is passed as the parameter list.
            connectionSql.query(query, (dataReader) =>
            {
                var factFind = new FACTF();
                this.readFactura(factFind, dataReader);
                facturas.Add(factFind);
            }, null);

            return facturas;
        }

        /// <summary>
        /// Returns invoices whose FECHAELAB lies between the two bounds, both included, because
        /// queryGetBy compares with &gt;= and &lt;=.
        /// </summary>
        public IEnumerable<FACTF> getBy(DateTime start, DateTime end)
        {
            var query = this.queryGetBy();
            var facturas = new List<FACTF>();
            var connectionSql = new SqlConnectionDB();

            var parameters = new List<IDataParameter>();
            // The bounds go through SetTimeStart and SetTimeEnd and are then formatted by
            // toFormatSAE. That formatted value, not the raw DateTime, is what @START and @END
            // carry.
            start = MyHelpers.SetTimeStart(start);
            end = MyHelpers.SetTimeEnd(end);
            parameters.Add(new SqlParameter("@START", MyHelpers.toFormatSAE(start)));
            parameters.Add(new SqlParameter("@END", MyHelpers.toFormatSAE(end)));

            connectionSql.query(query, (dataReader) =>
            {
                var factFind = new FACTF();
                this.readFactura(factFind, dataReader);
                facturas.Add(factFind);
            }, parameters);

            return facturas;
        }

        /// <summary>
        /// Copies each named column of the current reader row onto the entity through the MyHelpers
        /// parse helpers. Integer and float columns pass an explicit fallback of 0 or 0.0f; string
        /// and date columns pass none. The names must match what the calling query selects: ESTATUS
        /// is computed only by the CASE in queryGetAllEstatus, and that query returns only a subset
        /// of these columns.
        /// </summary>
        private void readFactura(FACTF factura, IDataReader dataReader)
        {
            factura.ESTATUS = MyHelpers.parseToString(dataReader, "ESTATUS");
            factura.TIP_DOC = MyHelpers.parseToString(dataReader, "TIP_DOC");
            factura.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
            factura.CVE_CLPV = MyHelpers.parseToString(dataReader, "CVE_CLPV");
            factura.STATUS = MyHelpers.parseToString(dataReader, "STATUS");
            factura.DAT_MOSTR = MyHelpers.parseToString(dataReader, "DAT_MOSTR");
            factura.CVE_VEND = MyHelpers.parseToString(dataReader, "CVE_VEND");
            factura.CVE_PEDI = MyHelpers.parseToString(dataReader, "CVE_PEDI");
            factura.FECHA_DOC = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
            factura.FECHA_ENT = MyHelpers.parseToDate(dataReader, "FECHA_ENT");
            factura.FECHA_VEN = MyHelpers.parseToDate(dataReader, "FECHA_VEN");
            factura.FECHA_CANCELA = MyHelpers.parseToDate(dataReader, "FECHA_CANCELA");
            factura.CAN_TOT = MyHelpers.parseToFloat(dataReader, "CAN_TOT", 0.0f);
            factura.IMP_TOT1 = MyHelpers.parseToFloat(dataReader, "IMP_TOT1", 0.0f);
            factura.IMP_TOT2 = MyHelpers.parseToFloat(dataReader, "IMP_TOT2", 0.0f);
            factura.IMP_TOT3 = MyHelpers.parseToFloat(dataReader, "IMP_TOT3", 0.0f);
            factura.IMP_TOT4 = MyHelpers.parseToFloat(dataReader, "IMP_TOT4", 0.0f);
            factura.DES_TOT = MyHelpers.parseToFloat(dataReader, "DES_TOT", 0.0f);
            factura.DES_FIN = MyHelpers.parseToFloat(dataReader, "DES_FIN", 0.0f);
            factura.COM_TOT = MyHelpers.parseToFloat(dataReader, "COM_TOT", 0.0f);
            factura.CONDICION = MyHelpers.parseToString(dataReader, "CONDICION");
            factura.CVE_OBS = MyHelpers.parseToInt(dataReader, "CVE_OBS", 0);
            factura.NUM_ALMA = MyHelpers.parseToInt(dataReader, "NUM_ALMA", 0);
            factura.ACT_CXC = MyHelpers.parseToString(dataReader, "ACT_CXC");
            factura.ACT_COI = MyHelpers.parseToString(dataReader, "ACT_COI");
            factura.ENLAZADO = MyHelpers.parseToString(dataReader, "ENLAZADO");
            factura.TIP_DOC_E = MyHelpers.parseToString(dataReader, "TIP_DOC_E");
            factura.NUM_MONED = MyHelpers.parseToInt(dataReader, "NUM_MONED", 0);
            factura.TIPCAMB = MyHelpers.parseToFloat(dataReader, "TIPCAMB", 0.0f);
            factura.NUM_PAGOS = MyHelpers.parseToInt(dataReader, "NUM_PAGOS", 0);
            factura.FECHAELAB = MyHelpers.parseToDate(dataReader, "FECHAELAB");
            factura.PRIMERPAGO = MyHelpers.parseToFloat(dataReader, "PRIMERPAGO", 0.0f);
            factura.RFC = MyHelpers.parseToString(dataReader, "RFC");
            factura.CTLPOL = MyHelpers.parseToInt(dataReader, "CTLPOL", 0);
            factura.ESCFD = MyHelpers.parseToString(dataReader, "ESCFD");
            factura.AUTORIZA = MyHelpers.parseToInt(dataReader, "AUTORIZA", 0);
            factura.SERIE = MyHelpers.parseToString(dataReader, "SERIE");
            factura.FOLIO = MyHelpers.parseToInt(dataReader, "FOLIO", 0);
            factura.AUTOANIO = MyHelpers.parseToString(dataReader, "AUTOANIO");
            factura.DAT_ENVIO = MyHelpers.parseToInt(dataReader, "DAT_ENVIO", 0);
            factura.CONTADO = MyHelpers.parseToString(dataReader, "CONTADO");
            factura.CVE_BITA = MyHelpers.parseToInt(dataReader, "CVE_BITA", 0);
            factura.BLOQ = MyHelpers.parseToString(dataReader, "BLOQ");
            factura.FORMAENVIO = MyHelpers.parseToString(dataReader, "FORMAENVIO");
            factura.DES_FIN_PORC = MyHelpers.parseToFloat(dataReader, "DES_FIN_PORC", 0.0f);
            factura.DES_TOT_PORC = MyHelpers.parseToFloat(dataReader, "DES_TOT_PORC", 0.0f);
            factura.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE", 0.0f);
            factura.COM_TOT_PORC = MyHelpers.parseToFloat(dataReader, "COM_TOT_PORC", 0.0f);
            factura.METODODEPAGO = MyHelpers.parseToString(dataReader, "METODODEPAGO");
            factura.NUMCTAPAGO = MyHelpers.parseToString(dataReader, "NUMCTAPAGO");
            factura.TIP_DOC_ANT = MyHelpers.parseToString(dataReader, "TIP_DOC_ANT");
            factura.DOC_ANT = MyHelpers.parseToString(dataReader, "DOC_ANT");
            factura.TIP_DOC_SIG = MyHelpers.parseToString(dataReader, "TIP_DOC_SIG");
            factura.DOC_SIG = MyHelpers.parseToString(dataReader, "DOC_SIG");
            factura.UUID = MyHelpers.parseToString(dataReader, "UUID");
            factura.VERSION_SINC = MyHelpers.parseToDate(dataReader, "VERSION_SINC");
            factura.FORMADEPAGOSAT = MyHelpers.parseToString(dataReader, "FORMADEPAGOSAT");
            factura.USO_CFDI = MyHelpers.parseToString(dataReader, "USO_CFDI");
        }

        /// <summary>
        /// Inserts the entity as one new row across the 57 columns listed in querySave. Returns
        /// true when nonQuery reports at least one affected row. Returns false when it reports zero
        /// or when any step throws. ESTATUS is not written, since it is a computed label.
        /// </summary>
        public bool save(FACTF fact)
        {
            bool isInsertQuery = false;
            try
            {
                string querySqlInsert = this.querySave();
                var parameters = new List<IDataParameter>();
                // Each placeholder in querySave needs a parameter with the same name here, so
                // adding a column means editing both lists.
                parameters.Add(new SqlParameter("@TIP_DOC", fact.TIP_DOC));
                parameters.Add(new SqlParameter("@CVE_DOC", fact.CVE_DOC));
                parameters.Add(new SqlParameter("@CVE_CLPV", fact.CVE_CLPV));
                parameters.Add(new SqlParameter("@STATUS", fact.STATUS));
                parameters.Add(new SqlParameter("@DAT_MOSTR", fact.DAT_MOSTR));
                parameters.Add(new SqlParameter("@CVE_VEND", fact.CVE_VEND));
                // Nullable members are coalesced to DBNull. An ADO.NET parameter whose Value is
                // null counts as not supplied and the command fails, while DBNull sends SQL NULL.
                // Members without ?? are bound exactly as they are.
                parameters.Add(new SqlParameter("@CVE_PEDI", fact.CVE_PEDI ?? Convert.DBNull));
                // These three dates are sent as short date strings in the current culture, leaving
                // conversion to the server. FECHAELAB, FECHA_CANCELA and VERSION_SINC are bound as
                // their own values instead.
                parameters.Add(new SqlParameter("@FECHA_DOC", fact.FECHA_DOC.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_ENT", fact.FECHA_ENT.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_VEN", fact.FECHA_VEN.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_CANCELA", fact.FECHA_CANCELA ?? Convert.DBNull));
                // Only CAN_TOT, IMP_TOT1, IMP_TOT4 and IMPORTE go through parseToFloatRound with
                // 2. IMP_TOT2, IMP_TOT3, the discounts and the other amounts are bound unchanged.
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
                parameters.Add(new SqlParameter("@TIP_DOC_ANT", fact.TIP_DOC_ANT ?? Convert.DBNull));
                parameters.Add(new SqlParameter("@DOC_ANT", fact.DOC_ANT ?? Convert.DBNull));
                parameters.Add(new SqlParameter("@TIP_DOC_SIG", fact.TIP_DOC_SIG ?? Convert.DBNull));
                parameters.Add(new SqlParameter("@DOC_SIG", fact.DOC_SIG ?? Convert.DBNull));
                parameters.Add(new SqlParameter("@UUID", fact.UUID ?? Convert.DBNull));
                parameters.Add(new SqlParameter("@VERSION_SINC", fact.VERSION_SINC ?? Convert.DBNull));
                parameters.Add(new SqlParameter("@FORMADEPAGOSAT", fact.FORMADEPAGOSAT ?? Convert.DBNull));
                parameters.Add(new SqlParameter("@USO_CFDI", fact.USO_CFDI ?? Convert.DBNull));
                
                int count = this.connectionSql.nonQuery(querySqlInsert, parameters);
                isInsertQuery = count >= 1;
            }
            catch (Exception ex)
            {
                // Printing with a format string shows the exception's full text and stack trace;
                // callers only see the false result.
                Console.WriteLine("Error: {0}", ex);
            }

            return isInsertQuery;
        }

        /// <summary>
        /// Sets STATUS to 'C' and FECHA_CANCELA to the short date string of dateCancel on the row
        /// whose CVE_DOC equals folio. The folio argument is compared with CVE_DOC, not with the
        /// FOLIO column. A value that matches no row returns false without any error.
        /// </summary>
        public bool cancel(string folio, DateTime dateCancel)
        {
            bool isUpdateSaeSqlServer = false;
            try
            {
                string query = this.queryCancelFactura();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_DOC", folio));
                parameters.Add(new SqlParameter("@FECHA_CANCELA", dateCancel.ToShortDateString()));
                int count = this.connectionSql.nonQuery(query, parameters);
                isUpdateSaeSqlServer = count >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }

            return isUpdateSaeSqlServer;
        }

        /// <summary>
        /// Returns TIP_DOC_E of the document whose CVE_DOC equals folio. A null or empty folio
        /// returns "" without running a query; so does a missing row or an exception.
        /// queryTipoDocumento uses TOP 1, so the callback assigns the result at most once.
        /// </summary>
        public string getTipoDocumentoEnlazado(string folio)
        {
            string tipoDocumento = "";
            if (!String.IsNullOrEmpty(folio))
            {
                try
                {
                    var querySql = this.queryTipoDocumento();
                    var parameters = new List<IDataParameter>();
                    parameters.Add(new SqlParameter("@CVE_DOC", folio));
                    this.connectionSql.query(querySql, (dataReader) =>
                    {
                        tipoDocumento = MyHelpers.parseToString(dataReader, "TIP_DOC_E");
                    }, parameters);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(String.Format("Error: {0}", ex));
                }
            }

            return tipoDocumento;
        }

        /// <summary>
        /// True when STATUS is 'C' or ENLAZADO is 'T' or 'P', the codes the CASE in
        /// queryGetAllEstatus labels Cancelada, Devuelta and Dev.Parc. That CASE also requires
        /// TIP_DOC_E 'D' for the last two, which is not checked here. Example: STATUS 'E' with
        /// ENLAZADO 'P' gives true; STATUS 'O' with ENLAZADO 'O' gives false. An unknown CVE_DOC
        /// gives false.
        /// </summary>
        public bool documentHasStatusCancel(string cveDoc)
        {
            bool isStatusCancel = false;
            try
            {
                var querySQL = this.queryStatusDocument();
                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_DOC", cveDoc));
                this.connectionSql.query(querySQL, (dataReader) =>
                {
                    string status = MyHelpers.parseToString(dataReader, "STATUS");
                    string enlazado = MyHelpers.parseToString(dataReader, "ENLAZADO");
                    // If several rows share the CVE_DOC, any row meeting the test sets the flag,
                    // and later rows never clear it.
                    if (status.Equals("C") || enlazado.Equals("T") || enlazado.Equals("P"))
                    {
                        isStatusCancel = true;
                    }
                }, parameters);
            }
            catch (Exception ex)
            {
                // Resetting here makes any failure report false, even if an earlier row had
                // already set the flag.
                isStatusCancel = false;
                Console.WriteLine(String.Format("Error: {0}", ex));
            }

            return isStatusCancel;
        }

        /// <summary>
        /// Selects only STATUS and ENLAZADO, the two columns documentHasStatusCancel tests.
        /// </summary>
        private string queryStatusDocument()
        {
            string query = "";
            string tableFactf = FormatTableDatabase.getTableSae("FACTF");
            query += String.Format("SELECT STATUS,ENLAZADO FROM {0} WHERE CVE_DOC = @CVE_DOC", tableFactf);

            return query;
        }

        /// <summary>
        /// Writes ENLAZADO from the enum and fixes TIP_DOC_E, matching the row by factF.CVE_DOC.
        /// Returns true only when at least one row was updated, and false on zero rows or on an
        /// exception.
        /// </summary>
        public bool updateAfectacionFromFactura(FACTF factF, TipoAfectacionEnlazado tipoEnlazado)
        {
            bool isAfectacionFactura = false;
            try
            {
                // The enum's integer value is taken as a character code. For example, a member
                // with underlying value 84 is written as 'T'.
                char enlazado = (char)(int)tipoEnlazado;
                string querySql = this.queryUpdateAfectacionFromFactura();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@ENLAZADO", enlazado));
                parameters.Add(new SqlParameter("@TIP_DOC_E", "D")); //D= DEVOLUCION
                parameters.Add(new SqlParameter("@CVE_DOC", factF.CVE_DOC));
                int count = this.connectionSql.nonQuery(querySql, parameters);
                isAfectacionFactura = count >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }

            return isAfectacionFactura;
        }

        /// <summary>
        /// Changes only ENLAZADO, to the given string, and leaves TIP_DOC_E and STATUS as they are.
        /// Its SQL is built inline rather than by a separate builder. Returns true only when a row
        /// with factF.CVE_DOC was updated.
        /// </summary>
        public bool updateAfectacionFromCancelacionDevolucion(FACTF factF, string enlazado)
        {
            bool isAfectacionFactura = false;
            try
            {
                string querySql = String.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO WHERE CVE_DOC=@CVE_DOC", FormatTableDatabase.getTableSae("FACTF"));
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@ENLAZADO", enlazado));
                parameters.Add(new SqlParameter("@CVE_DOC", factF.CVE_DOC));
                int count = this.connectionSql.nonQuery(querySql, parameters);
                isAfectacionFactura = count >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }

            return isAfectacionFactura;
        }

        /// <summary>
        /// Its three placeholders must match the three parameters added in
        /// updateAfectacionFromFactura.
        /// </summary>
        private string queryUpdateAfectacionFromFactura()
        {
            string tableFactf = FormatTableDatabase.getTableSae("FACTF");
            string query = "";
            query += String.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO,TIP_DOC_E=@TIP_DOC_E WHERE CVE_DOC=@CVE_DOC", tableFactf);

            return query;
        }

        private string querySave()
        {
            string table = FormatTableDatabase.getTableSae("FACTF");
            string query = "";
            query += String.Format("INSERT INTO {0}(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,DAT_MOSTR,CVE_VEND,CVE_PEDI,FECHA_DOC,FECHA_ENT,FECHA_VEN,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,COM_TOT,CONDICION,CVE_OBS,NUM_ALMA,ACT_CXC,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,PRIMERPAGO,RFC,CTLPOL,ESCFD,AUTORIZA,SERIE,FOLIO,AUTOANIO,DAT_ENVIO,CONTADO,CVE_BITA,BLOQ,FORMAENVIO,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,COM_TOT_PORC,METODODEPAGO,NUMCTAPAGO,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,UUID,VERSION_SINC,FORMADEPAGOSAT,USO_CFDI)", table);
            query += "VALUES(@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@DAT_MOSTR,@CVE_VEND,@CVE_PEDI,@FECHA_DOC,@FECHA_ENT,@FECHA_VEN,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@COM_TOT,@CONDICION,@CVE_OBS,@NUM_ALMA,@ACT_CXC,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@PRIMERPAGO,@RFC,@CTLPOL,@ESCFD,@AUTORIZA,@SERIE,@FOLIO,@AUTOANIO,@DAT_ENVIO,@CONTADO,@CVE_BITA,@BLOQ,@FORMAENVIO,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@COM_TOT_PORC,@METODODEPAGO,@NUMCTAPAGO,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,@UUID,@VERSION_SINC,@FORMADEPAGOSAT,@USO_CFDI)";

            return query;
        }

        /// <summary>
        /// Builds the listing query. Each invoice gets a text ESTATUS from a CASE over STATUS,
        /// ENLAZADO and TIP_DOC_E. There is no ELSE, so unlisted combinations give NULL; for
        /// example, STATUS 'E' with ENLAZADO 'T' and a TIP_DOC_E other than 'D'. Example: STATUS
        /// 'O', ENLAZADO 'P', TIP_DOC_E 'D' gives 'Dev.Parc.'.
        /// </summary>
        private string queryGetAllEstatus()
        {
            string tableFactf = FormatTableDatabase.getTableSae("FACTF");
            string tableClie = FormatTableDatabase.getTableSae("CLIE");
            string tableVend = FormatTableDatabase.getTableSae("VEND");
            string query = "";
            query += "SELECT TIP_DOC,CVE_DOC,F.CVE_CLPV AS CVE_CLPV,C.NOMBRE AS NOMBRE,F.CVE_VEND AS CVE_VEND,";
            // WHEN clauses are tested in order. 'Emitida' ignores TIP_DOC_E, while every other
            // non-cancelled label requires a specific TIP_DOC_E.
            query += "CASE WHEN F.STATUS = 'E' AND ENLAZADO = 'O' THEN 'Emitida' ";
            query += "WHEN F.STATUS = 'O' AND ENLAZADO = 'O' AND TIP_DOC_E = 'O' THEN 'Original' ";
            query += "WHEN F.STATUS = 'O' AND ENLAZADO = 'O' AND TIP_DOC_E = 'R' THEN 'Original' ";
            // Any row with STATUS 'C' gets 'Cancelada' whatever its ENLAZADO, because no earlier
            // clause accepts 'C'.
            query += "WHEN F.STATUS = 'C' THEN 'Cancelada' ";
            query += "WHEN F.STATUS = 'E' AND ENLAZADO = 'T' AND TIP_DOC_E = 'D' THEN 'Devuelta' ";
            query += "WHEN F.STATUS = 'O' AND ENLAZADO = 'T' AND TIP_DOC_E = 'D' THEN 'Devuelta' ";
            query += "WHEN F.STATUS = 'E' AND ENLAZADO = 'P' AND TIP_DOC_E = 'D' THEN 'Dev.Parc.' ";
            query += "WHEN F.STATUS = 'O' AND ENLAZADO = 'P' AND TIP_DOC_E = 'D' THEN 'Dev.Parc.' ";
            query += "END ";
            query += "ESTATUS, CVE_PEDI, FECHA_DOC, F.FECHA_CANCELA AS FECHA_CANCELA, ";
            query += "CAN_TOT,IMP_TOT4,DES_TOT,CONDICION,F.CVE_OBS AS CVE_OBS,IMPORTE,V.NOMBRE AS NOMBRE ";
            query += String.Format("FROM {0} F ", tableFactf);
            // The INNER JOIN drops invoices whose CVE_CLPV has no client row. The LEFT JOIN keeps
            // invoices without a matching seller, leaving the seller columns NULL.
            query += String.Format("INNER JOIN {0} C ON C.CLAVE = F.CVE_CLPV ", tableClie);
            query += String.Format("LEFT JOIN {0} V ON V.CVE_VEND = F.CVE_VEND ", tableVend);

            return query;
        }

        /// <summary>
        /// Selects every column of one row for a CVE_DOC. TOP 1 without ORDER BY leaves it
        /// unspecified which row is returned if the key repeats.
        /// </summary>
        private string queryGetStatusFactura()
        {
            string tableFactf = FormatTableDatabase.getTableSae("FACTF");
            string query = String.Format("SELECT TOP 1 * FROM {0} WHERE CVE_DOC=@CVE_DOC", tableFactf);

            return query;
        }

        /// <summary>
        /// FECHAELAB is compared against both bounds inclusively; getBy binds both placeholders.
        /// </summary>
        private string queryGetBy()
        {
            string tableFactf = FormatTableDatabase.getTableSae("FACTF");
            string query = String.Format("SELECT * FROM {0} WHERE FECHAELAB >= @START AND FECHAELAB <= @END ", tableFactf);

            return query;
        }

        /// <summary>
        /// Writes the literal 'C' that both documentHasStatusCancel and the listing CASE treat as
        /// cancelled. The cancellation date comes only from the parameter.
        /// </summary>
        private string queryCancelFactura()
        {
            string tableFactf = FormatTableDatabase.getTableSae("FACTF");
            string query = String.Format("UPDATE {0} SET STATUS='C',FECHA_CANCELA=@FECHA_CANCELA WHERE CVE_DOC=@CVE_DOC", tableFactf);

            return query;
        }

        /// <summary>
        /// Unlike the other builders it is public. It returns at most one TIP_DOC_E for a CVE_DOC,
        /// and getTipoDocumentoEnlazado reads it.
        /// </summary>
        public string queryTipoDocumento()
        {
            string tableFactf = FormatTableDatabase.getTableSae("FACTF");
            string query = String.Format("SELECT TOP 1 TIP_DOC_E FROM {0} WHERE CVE_DOC=@CVE_DOC", tableFactf);

            return query;
        }
    }
}
