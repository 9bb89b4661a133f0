/*
 * Reads, inserts and cancels purchase documents in the COMPD table, and reads their line items
 * from PAR_COMPD joined to INVE. Each public method gets its SQL from a private query builder that
 * takes table names from FormatTableDatabase.getTableSae and passes values as SqlParameters.
 * Reader rows are mapped into COMPD or PAR_COMPD objects through MyHelpers. save, cancel and
 * documentHasStatusCancel go through the connection held in connectionSql, while getAll, getBy and
 * getArticulos each create their own SqlConnectionDB. getBy calls getArticulos once per document
 * it reads, so a single call issues one header query plus one query per header row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Model.Abstract;
using Model.Shared;
using Model.Entities;
using Model.Helpers;

namespace Model.Concrete {
    public class SqlCOMPDRepository : ICOMPDRepository {
        /// <summary>
        /// Connection used by save, cancel and documentHasStatusCancel; it is assigned once in the
        /// constructor and is never null afterwards.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// With no argument, a new SqlConnectionDB is created, so the repository can be built bare
        /// or handed another ISqlConnectionDB implementation.
        /// </summary>
        public SqlCOMPDRepository(ISqlConnectionDB connectionSql = null) {
            if (connectionSql == null) {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns every document that has a matching supplier row, ordered by CVE_DOC, with the
        /// supplier name and a readable status; no filter or parameter is applied.
        /// </summary>
        public IEnumerable<COMPD> getAll() {
            List<COMPD> compras = new List<COMPD>();
            String query = queryCompd();

            // A fresh SqlConnectionDB is used here instead of connectionSql, so a connection
            // passed to the constructor has no effect on this read.
            SqlConnectionDB sql = new SqlConnectionDB();
            // The callback runs once per result row; with no rows the method returns an empty
            // list, not null.
            sql.query(query, (dataReader) => {
                COMPD compra = new COMPD();
                compra.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                compra.CVE_CLPV = MyHelpers.parseToString(dataReader, "CVE_CLPV");
                compra.NOMBRE = MyHelpers.parseToString(dataReader, "NOMBRE");
                compra.ESTATUS = MyHelpers.parseToString(dataReader, "ESTATUS");
                compra.SU_REFER = MyHelpers.parseToString(dataReader, "SU_REFER");
                compra.FECHA_DOC = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
                compra.DOC_ANT = MyHelpers.parseToString(dataReader, "DOC_ANT");
                compra.CAN_TOT = MyHelpers.parseToFloat(dataReader, "CAN_TOT");
                compra.DES_TOT = MyHelpers.parseToFloat(dataReader, "DES_TOT");
                compra.IMP_TOT4 = MyHelpers.parseToFloat(dataReader, "IMP_TOT4");
                compra.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE");
                compras.Add(compra);
            });
            return compras;
        }

        /// <summary>
        /// Loads documents whose FECHAELAB lies between the two bounds, inclusive at both ends, and
        /// fills only CVE_DOC, the three amount fields and the line items.
        /// </summary>
        public IEnumerable<COMPD> getBy(DateTime from, DateTime to) {
            List<COMPD> compras = new List<COMPD>();
            // Both bounds pass through addTimeSpan with a zero span, then the upper bound gets a
            // further 23:59:59 span, before toFormatSAE turns each into the text sent as @FROM and
            // @TO.
            from = MyHelpers.addTimeSpan(from, new TimeSpan(00, 00, 00));
            to = MyHelpers.addTimeSpan(to, new TimeSpan(00, 00, 00));
            to = MyHelpers.addTimeSpan(to, new TimeSpan(23, 59, 59));

            string query = queryCompdBetween();
            List<IDataParameter> parameters = new List<IDataParameter>() {
                new SqlParameter("@FROM", from.toFormatSAE()),
                new SqlParameter("@TO", to.toFormatSAE())
            };

            SqlConnectionDB sql = new SqlConnectionDB();
            sql.query(query, (dataReader) => {
                COMPD compra = new COMPD();
                compra.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                compra.DES_TOT = MyHelpers.parseToFloat(dataReader, "DES_TOT");
                compra.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE");
                compra.CAN_TOT = MyHelpers.parseToFloat(dataReader, "CAN_TOT");
                // Runs a separate query, on its own SqlConnectionDB, for each header row; 50
                // headers mean 51 queries in total.
                compra.Articulos = getArticulos(compra.CVE_DOC);
                compras.Add(compra);
            }, parameters);
            return compras;
        }


        /// <summary>
        /// Inserts one document row and reports whether at least one row was affected; any
        /// exception is written to the console and becomes false, so callers never see it.
        /// </summary>
        public bool save(COMPD compd) {
            bool isSave = false;
            try {

                var query = querySave();
                // Each parameter name must match a placeholder in querySave. Dates are sent as
                // ToShortDateString text, which uses the current culture. CAN_TOT, IMP_TOT1,
                // IMP_TOT4, DES_TOT and IMPORTE pass through parseToFloatRound(2). Only
                // FECHA_CANCELA, DOC_ANT, TIP_DOC_SIG, DOC_SIG and FORMAENVIO are replaced by
                // DBNull when null.
                List<IDataParameter> parameters = new List<IDataParameter>() {
                    new SqlParameter("@TIP_DOC",compd.TIP_DOC),
                    new SqlParameter("@CVE_DOC",compd.CVE_DOC),
                    new SqlParameter("@CVE_CLPV",compd.CVE_CLPV),
                    new SqlParameter("@STATUS",compd.STATUS),
                    new SqlParameter("@SU_REFER",compd.SU_REFER),
                    new SqlParameter("@FECHA_DOC",compd.FECHA_DOC.ToShortDateString()),
                    new SqlParameter("@FECHA_REC",compd.FECHA_REC.ToShortDateString()),
                    new SqlParameter("@FECHA_PAG",compd.FECHA_PAG.ToShortDateString()),
                    new SqlParameter("@FECHA_CANCELA",compd.FECHA_CANCELA ?? (object) DBNull.Value),
                    new SqlParameter("@CAN_TOT",compd.CAN_TOT.parseToFloatRound(2)),
                    new SqlParameter("@IMP_TOT1",compd.IMP_TOT1.parseToFloatRound(2)),
                    new SqlParameter("@IMP_TOT2",compd.IMP_TOT2),
                    new SqlParameter("@IMP_TOT3",compd.IMP_TOT3),
                    new SqlParameter("@IMP_TOT4",compd.IMP_TOT4.parseToFloatRound(2)),
                    new SqlParameter("@DES_TOT",compd.DES_TOT.parseToFloatRound(2)),
                    new SqlParameter("@DES_FIN",compd.DES_FIN),
                    new SqlParameter("@TOT_IND",compd.TOT_IND),
                    new SqlParameter("@OBS_COND",compd.OBS_COND),
                    new SqlParameter("@CVE_OBS",compd.CVE_OBS),
                    new SqlParameter("@NUM_ALMA",compd.NUM_ALMA),
                    new SqlParameter("@ACT_CXP",compd.ACT_CXP),
                    new SqlParameter("@ACT_COI",compd.ACT_COI),
                    new SqlParameter("@ENLAZADO",compd.ENLAZADO),
                    new SqlParameter("@TIP_DOC_E",compd.TIP_DOC_E),
                    new SqlParameter("@NUM_MONED",compd.NUM_MONED),
                    new SqlParameter("@TIPCAMB",compd.TIPCAMB),
                    new SqlParameter("@NUM_PAGOS",compd.NUM_PAGOS),
                    new SqlParameter("@FECHAELAB",compd.FECHAELAB),
                    new SqlParameter("@SERIE",compd.SERIE),
                    new SqlParameter("@FOLIO",compd.FOLIO),
                    new SqlParameter("@CTLPOL",compd.CTLPOL),
                    new SqlParameter("@ESCFD",compd.ESCFD),
                    new SqlParameter("@CONTADO",compd.CONTADO),
                    new SqlParameter("@BLOQ",compd.BLOQ),
                    new SqlParameter("@DES_FIN_PORC",compd.DES_FIN_PORC),
                    new SqlParameter("@DES_TOT_PORC",compd.DES_TOT_PORC),
                    new SqlParameter("@IMPORTE",compd.IMPORTE.parseToFloatRound(2)),
                    new SqlParameter("@TIP_DOC_ANT",compd.TIP_DOC_ANT),
                    new SqlParameter("@DOC_ANT",compd.DOC_ANT ?? (Object) DBNull.Value),
                    new SqlParameter("@TIP_DOC_SIG",compd.TIP_DOC_SIG ?? (Object) DBNull.Value),
                    new SqlParameter("@DOC_SIG",compd.DOC_SIG ?? (Object) DBNull.Value),
                    new SqlParameter("@FORMAENVIO", compd.FORMAENVIO ?? (Object) DBNull.Value)
                };

                // Goes through the injected connection, unlike the read methods, which build their
                // own.
                var rows = connectionSql.nonQuery(query, parameters);

                isSave = rows >= 1;
            } catch (Exception exception) {
                Console.WriteLine("Error: {0}", exception);
            }
            return isSave;
        }

        /// <summary>
        /// Marks a document as cancelled with status "C" and the given cancel date. isCanceled
        /// starts as false and is only reassigned after nonQuery returns, so an exception makes this
        /// method return false.
        /// </summary>
        public bool cancel(String cve_doc, DateTime dateServer) {
            var isCanceled = false;
            try {
                var query = queryUpdate();
                // The key is trimmed on both sides here, and queryUpdate applies LTRIM to the
                // stored column. A stored '  A100' therefore matches an input of ' A100 ', which
                // becomes 'A100'.
                List<IDataParameter> parameters = new List<IDataParameter>() {
                    new SqlParameter("@STATUS","C"),
                    new SqlParameter("@FECHA_CANCELA",dateServer.ToShortDateString()),
                    new SqlParameter("@CVE_DOC",cve_doc.Trim())
                };

                int rows = connectionSql.nonQuery(query, parameters);
                // Several rows can be updated if more than one stored key matches after LTRIM; any
                // count above zero gives true.
                isCanceled = rows > 0;
            } catch (Exception exception) {
                Console.WriteLine(String.Format("Error: {0}", exception));
            }
            return isCanceled;
        }

        /// <summary>
        /// Returns true only when a row for the exact key has STATUS 'C'; no matching row, another
        /// status or an exception all give false. Unlike cancel, this method does not trim the key.
        /// </summary>
        public bool documentHasStatusCancel(String cveDoc) {
            var statusCancel = false;
            try {
                var query = queryStatusDocument();
                var param = new List<IDataParameter>();
                param.Add(new SqlParameter("@CVE_DOC", cveDoc));
                connectionSql.query(query, (dataReader) => {
                    var status = MyHelpers.parseToString(dataReader, "STATUS");
                    // string.Equals is an ordinal, case-sensitive comparison, so 'c' does not
                    // count as cancelled.
                    if (status.Equals("C")) {
                        statusCancel = true;
                    }
                }, param);
            } catch (Exception exception) {
                Console.WriteLine(String.Format("Ex: {0}", exception));
                statusCancel = false;
            }
            return statusCancel;
        }

        /// <summary>
        /// Returns the product lines (TIPO_ELE = 'P') of one document, each with its inventory
        /// LIN_PROD. A null key is bound as DBNull, and under default ANSI_NULLS a comparison with
        /// NULL matches nothing, so the list comes back empty.
        /// </summary>
        private List<PAR_COMPD> getArticulos(String cve_doc) {
            var listParCompd = new List<PAR_COMPD>();
            String query = queryParCompd();
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", cve_doc ?? (Object) DBNull.Value));

            SqlConnectionDB sql = new SqlConnectionDB();
            sql.query(query, (dataReader) => {
                PAR_COMPD articulo = new PAR_COMPD();
                articulo.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
                articulo.LIN_PROD = MyHelpers.parseToString(dataReader, "LIN_PROD");
                articulo.TOT_PARTIDA = MyHelpers.parseToFloat(dataReader, "TOT_PARTIDA");
                listParCompd.Add(articulo);
            }, parameters);

            return listParCompd;
        }

        private String queryCompd() {
            String query = "";
            var compd = FormatTableDatabase.getTableSae("COMPD");
            var prov = FormatTableDatabase.getTableSae("PROV");

            // The comma join, with C.CVE_CLPV = CL.CLAVE in WHERE, acts as an inner join, so a
            // document without a PROV row is left out.
            query = query + "SELECT ";
            query = query + "CVE_DOC,CVE_CLPV,NOMBRE,";
            // STATUS 'C' maps to CANCELADA and 'E' to EMITIDA; any other value has no WHEN branch
            // and gives NULL for ESTATUS.
            query = query + "(CASE ";
            query = query + "WHEN C.STATUS = 'C' THEN  'CANCELADA' ";
            query = query + "WHEN C.STATUS = 'E' THEN 'EMITIDA' END) ESTATUS, ";
            // SU_REFER and DOC_ANT become empty strings in SQL when NULL.
            query = query + "ISNULL(SU_REFER, '') AS SU_REFER, FECHA_DOC, ISNULL(DOC_ANT, '') AS DOC_ANT, CAN_TOT,DES_TOT, IMP_TOT4 ,IMPORTE ";
            query = query + $"FROM {compd} AS C ,{prov} AS CL ";
            query = query + "WHERE C.CVE_CLPV = CL.CLAVE ORDER BY CVE_DOC";

            return query;
        }

        private String queryCompdBetween() {
            String query = "";
            var compd = FormatTableDatabase.getTableSae("COMPD");
            query += $"SELECT CVE_DOC,DES_TOT,IMPORTE,CAN_TOT FROM {compd}";
            // Filters on FECHAELAB, not FECHA_DOC, and both comparisons include the bound.
            query += " WHERE FECHAELAB >= @FROM AND FECHAELAB <= @TO";
            return query;
        }

        private String queryParCompd() {
            String query = "";
            var par_compd = FormatTableDatabase.getTableSae("PAR_COMPD");
            var inve = FormatTableDatabase.getTableSae("INVE");
            query += $"SELECT {par_compd}.CVE_ART,TOT_PARTIDA, LIN_PROD FROM {par_compd}";
            // The LEFT JOIN keeps lines whose CVE_ART has no INVE row; LIN_PROD is NULL for those
            // lines.
            query += $" LEFT JOIN {inve}";
            query += $" ON {inve}.CVE_ART = {par_compd}.CVE_ART";
            query += " WHERE (CVE_DOC) = @CVE_DOC AND TIPO_ELE = 'P'";
            return query;
        }

        private String querySave() {
            String query = "";
            var compd = FormatTableDatabase.getTableSae("COMPD");

            query = query + $"INSERT INTO {compd}";
            // The column list and the VALUES list pair up by position, so a new column needs the
            // same position in both lists and a matching parameter in save.
            query = query + "(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,SU_REFER,FECHA_DOC,FECHA_REC,FECHA_PAG,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,TOT_IND,OBS_COND,CVE_OBS,NUM_ALMA,ACT_CXP,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,SERIE,FOLIO,CTLPOL,ESCFD,CONTADO,BLOQ,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,FORMAENVIO)";
            query = query + "VALUES";
            query = query + "(@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@SU_REFER,@FECHA_DOC,@FECHA_REC,@FECHA_PAG,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@TOT_IND,@OBS_COND,@CVE_OBS,@NUM_ALMA,@ACT_CXP,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@SERIE,@FOLIO,@CTLPOL,@ESCFD,@CONTADO,@BLOQ,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,@FORMAENVIO)";

            return query;
        }

        private String queryUpdate() {
            String compd = FormatTableDatabase.getTableSae("COMPD");
            String query = $"UPDATE {compd} SET STATUS=@STATUS,FECHA_CANCELA=@FECHA_CANCELA WHERE LTRIM(CVE_DOC)=@CVE_DOC";
            return query;
        }

        private String queryStatusDocument() {
            String query = "";
            String compd = FormatTableDatabase.getTableSae("COMPD");
            // Exact, untrimmed key comparison; if the key returns several rows, any one with 'C'
            // makes documentHasStatusCancel true.
            query += $"SELECT STATUS FROM {compd} WHERE CVE_DOC = @CVE_DOC";
            return query;
        }
    }
}
