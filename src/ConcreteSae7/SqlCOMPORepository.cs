/*
 * Reads and writes rows of the COMPO table, whose name comes from FormatTableDatabase.getTableSae.
 * It inserts a full record, lists every record with its PROV name and a computed ESTATUS label,
 * fetches one record by trimmed CVE_DOC, and updates either the ENLAZADO/TIP_DOC_E fields or the
 * cancel status. The write methods go through the ISqlConnectionDB kept by the constructor. They
 * report success as at least one affected row, and they print any exception to the console instead
 * of rethrowing it. The two read methods build their own SqlConnectionDB and hand each row to
 * readCOMPO, which copies its columns into a COMPO through the MyHelpers parsers.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Model.ConcreteSae7
{
    public class SqlCOMPORepository : ICOMPORepository
    {
        /// <summary>
        /// Used by save, both update methods and cancel. It is set once in the constructor and is
        /// never null after that.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        public SqlCOMPORepository(ISqlConnectionDB connectionSql = null)
        {
            // A missing argument falls back to a new SqlConnectionDB, so a call without arguments
            // still works; any other ISqlConnectionDB is kept as given.
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Inserts compo as one new row. It returns true when nonQuery reports one or more affected
        /// rows, and false when it reports zero or when anything throws. A null compo also gives
        /// false, because its property reads throw inside the try before the query runs.
        /// </summary>
        public bool save(COMPO compo)
        {
            bool result = false;
            try
            {
                string query = querySave();
                // Names match the placeholders in querySave one to one. FECHA_DOC, FECHA_REC and
                // FECHA_PAG are sent as ToShortDateString text, which follows the current culture
                // and drops the time of day. Amounts pass through parseToFloatRound with 2 as its
                // second argument. FECHA_CANCELA, NUM_PAGOS, DOC_ANT, TIP_DOC_SIG, DOC_SIG and
                // FORMAENVIO send DBNull.Value when null, because a SqlParameter whose value is a
                // plain null is treated as not supplied.
                List<System.Data.IDataParameter> parameters = new List<System.Data.IDataParameter>()
                {
                    new SqlParameter("@TIP_DOC", compo.TIP_DOC),
                    new SqlParameter("@CVE_DOC", compo.CVE_DOC),
                    new SqlParameter("@CVE_CLPV", compo.CVE_CLPV),
                    new SqlParameter("@STATUS", compo.STATUS),
                    new SqlParameter("@SU_REFER", compo.SU_REFER),
                    new SqlParameter("@FECHA_DOC", compo.FECHA_DOC.ToShortDateString()),
                    new SqlParameter("@FECHA_REC", compo.FECHA_REC.ToShortDateString()),
                    new SqlParameter("@FECHA_PAG", compo.FECHA_PAG.ToShortDateString()),
                    new SqlParameter("@FECHA_CANCELA", (object)compo.FECHA_CANCELA ?? DBNull.Value),
                    new SqlParameter("@CAN_TOT", MyHelpers.parseToFloatRound(compo.CAN_TOT, 2)),
                    new SqlParameter("@IMP_TOT1", MyHelpers.parseToFloatRound(compo.IMP_TOT1, 2)),
                    new SqlParameter("@IMP_TOT2", MyHelpers.parseToFloatRound(compo.IMP_TOT2, 2)),
                    new SqlParameter("@IMP_TOT3", MyHelpers.parseToFloatRound(compo.IMP_TOT3, 2)),
                    new SqlParameter("@IMP_TOT4", MyHelpers.parseToFloatRound(compo.IMP_TOT4, 2)),
                    new SqlParameter("@DES_TOT", MyHelpers.parseToFloatRound(compo.DES_TOT, 2)),
                    new SqlParameter("@DES_FIN", compo.DES_FIN),
                    new SqlParameter("@TOT_IND", compo.TOT_IND),
                    new SqlParameter("@OBS_COND", compo.OBS_COND),
                    new SqlParameter("@CVE_OBS", compo.CVE_OBS),
                    new SqlParameter("@NUM_ALMA", compo.NUM_ALMA),
                    new SqlParameter("@ACT_CXP", compo.ACT_CXP),
                    new SqlParameter("@ACT_COI", compo.ACT_COI),
                    new SqlParameter("@NUM_MONED", compo.NUM_MONED),
                    new SqlParameter("@TIPCAMB", compo.TIPCAMB),
                    new SqlParameter("@ENLAZADO", compo.ENLAZADO),
                    new SqlParameter("@TIP_DOC_E", compo.TIP_DOC_E),
                    new SqlParameter("@NUM_PAGOS", (object)compo.NUM_PAGOS ?? DBNull.Value),
                    new SqlParameter("@FECHAELAB", compo.FECHAELAB),
                    new SqlParameter("@SERIE", compo.SERIE),
                    new SqlParameter("@FOLIO", compo.FOLIO),
                    new SqlParameter("@CTLPOL", compo.CTLPOL),
                    new SqlParameter("@ESCFD", compo.ESCFD),
                    new SqlParameter("@CONTADO", compo.CONTADO),
                    new SqlParameter("@BLOQ", compo.BLOQ),
                    new SqlParameter("@DES_FIN_PORC", compo.DES_FIN_PORC),
                    new SqlParameter("@DES_TOT_PORC", compo.DES_TOT_PORC),
                    new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(compo.IMPORTE, 2)),
                    new SqlParameter("@TIP_DOC_ANT", compo.TIP_DOC_ANT),
                    new SqlParameter("@DOC_ANT", compo.DOC_ANT ?? (object)DBNull.Value),
                    new SqlParameter("@TIP_DOC_SIG", compo.TIP_DOC_SIG ?? (object)DBNull.Value),
                    new SqlParameter("@DOC_SIG", compo.DOC_SIG ?? (object)DBNull.Value),
                    new SqlParameter("@FORMAENVIO", compo.FORMAENVIO ?? (object)DBNull.Value)
                };
                var response = connectionSql.nonQuery(query, parameters);
                result = response >= 1;
            }
            catch (Exception ex)
            {
                // The error is printed and not rethrown, so a caller sees only false and must
                // check the return value.
                Console.WriteLine("Error: {0}", ex);
            }
            return result;
        }

        /// <summary>
        /// Returns every COMPO row in CVE_DOC order, with ESTATUS and NOMBRE_PROV filled from the
        /// columns that queryCompos computes. An empty table gives an empty list, never null. There
        /// is no try/catch here, so query failures reach the caller.
        /// </summary>
        public IEnumerable<COMPO> getAll()
        {
            List<COMPO> ordenes = new List<COMPO>();
            string query = queryCompos();
            // Reads through a newly built SqlConnectionDB instead of the connectionSql field, so a
            // connection passed to the constructor does not apply here. The callback runs once per
            // row, and the null argument means the query has no parameters.
            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB(); sqlConnectionDB.query(query, (System.Data.IDataReader dataReader) =>
            {
                COMPO orden = new COMPO();
                readCOMPO(orden, dataReader);
                // ESTATUS and NOMBRE_PROV exist only in the queryCompos result. That is why they
                // are read here and not in readCOMPO, which getBy shares.
                orden.ESTATUS = MyHelpers.parseToString(dataReader, "ESTATUS");
                orden.NOMBRE_PROV = MyHelpers.parseToString(dataReader, "NOMBRE_PROV");
                ordenes.Add(orden);
            }, null);
            return ordenes;
        }

        /// <summary>
        /// Returns the COMPO whose CVE_DOC, with leading spaces stripped, equals the trimmed folio;
        /// for example, " 12 " becomes "12" and matches a stored "   12". It returns null when
        /// nothing matches. When several rows match, each one overwrites result, so the last row
        /// read wins. A null folio throws on Trim, and nothing catches it.
        /// </summary>
        public COMPO getBy(string folio)
        {
            COMPO result = null;
            var query = queryCompo();
            List<System.Data.IDataParameter> parameters = new List<System.Data.IDataParameter>()
            {
                new SqlParameter("CVE_DOC", folio.Trim())
            };
            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB(); sqlConnectionDB.query(query, (System.Data.IDataReader dataReader) =>
            {
                result = new COMPO();
                readCOMPO(result, dataReader);
            }, parameters);
            return result;
        }

        /// <summary>
        /// Sets ENLAZADO and TIP_DOC_E on the row that matches the trimmed compo.CVE_DOC. It
        /// returns true when at least one row changes, and false on zero rows or on any exception.
        /// </summary>
        public bool updateAfectacionFromCompra(COMPO compo, TipoAfectacionEnlazado tipoAfectacion)
        {
            bool result = false;
            try
            {
                // The enum's underlying integer is used as a character code, so a member whose
                // value is 84 is sent as 'T'.
                char enlazado = (char)(int)tipoAfectacion;
                string query = queryUpdateAfectacionFromCompra();
                List<System.Data.IDataParameter> parameters = new List<System.Data.IDataParameter>()
                {
                    new SqlParameter("@ENLAZADO", enlazado),
                };
                // Terminada sets TIP_DOC_E to a lowercase "c"; every other value sets it to "O".
                if (tipoAfectacion == TipoAfectacionEnlazado.Terminada)
                {
                    parameters.Add(new SqlParameter("@TIP_DOC_E", "c"));
                }
                else
                {
                    parameters.Add(new SqlParameter("@TIP_DOC_E", "O"));
                }
                parameters.Add(new SqlParameter("@CVE_DOC", compo.CVE_DOC.Trim()));
                var response = connectionSql.nonQuery(query, parameters);
                result = response >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return result;
        }

        /// <summary>
        /// Works like updateAfectacionFromCompra, but writes only ENLAZADO, taking the string
        /// exactly as given and leaving TIP_DOC_E unchanged.
        /// </summary>
        public bool updateAfectacionFromCancelacionCompra(COMPO compo, string enlazado)
        {
            bool result = false;
            try
            {
                string query = queryUpdateAfectacionFromCancelacionCompra();
                List<System.Data.IDataParameter> parameters = new List<System.Data.IDataParameter>()
                {
                    new SqlParameter("@ENLAZADO", enlazado),
                    new SqlParameter("@CVE_DOC", compo.CVE_DOC.Trim())
                };
                var response = connectionSql.nonQuery(query, parameters);
                result = response >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return result;
        }

        /// <summary>
        /// Marks the row whose CVE_DOC matches the trimmed cve_doc as cancelled, with STATUS 'C',
        /// and stamps FECHA_CANCELA with dateOfServer. It returns true when any row is updated.
        /// </summary>
        public bool cancel(string cve_doc, DateTime dateOfServer)
        {
            // Starts as false, like the other write methods, so if an exception is thrown before
            // the update completes, cancel returns false.
            bool result = false;
            try
            {
                var query = queryUpdate();
                // FECHA_CANCELA is sent as culture-formatted short-date text, like the dates in
                // save, so the time part of dateOfServer is dropped.
                List<System.Data.IDataParameter> parameters = new List<System.Data.IDataParameter>()
                {
                    new SqlParameter("@STATUS", "C"),
                    new SqlParameter("@FECHA_CANCELA", dateOfServer.ToShortDateString()),
                    new SqlParameter("@CVE_DOC", cve_doc.Trim())
                };
                int cancellations = connectionSql.nonQuery(query, parameters);
                result = cancellations > 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex));
            }
            return result;
        }

        /// <summary>
        /// Copies one reader row into orden, column by column. It fills an object the caller
        /// already created, so getAll and getBy can each make their own instance. How a NULL or
        /// missing column turns out is decided by the MyHelpers parse methods.
        /// </summary>
        private void readCOMPO(COMPO orden, System.Data.IDataReader dataReader)
        {
            orden.TIP_DOC = MyHelpers.parseToString(dataReader, "TIP_DOC");
            orden.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
            orden.CVE_CLPV = MyHelpers.parseToString(dataReader, "CVE_CLPV");
            orden.STATUS = MyHelpers.parseToString(dataReader, "STATUS");
            orden.SU_REFER = MyHelpers.parseToString(dataReader, "SU_REFER");
            orden.FECHA_DOC = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
            orden.FECHA_REC = MyHelpers.parseToDate(dataReader, "FECHA_REC");
            orden.FECHA_PAG = MyHelpers.parseToDate(dataReader, "FECHA_PAG");
            orden.FECHA_CANCELA = MyHelpers.parseToDate(dataReader, "FECHA_CANCELA");
            orden.CAN_TOT = MyHelpers.parseToFloat(dataReader, "CAN_TOT");
            orden.IMP_TOT1 = MyHelpers.parseToFloat(dataReader, "IMP_TOT1");
            orden.IMP_TOT2 = MyHelpers.parseToFloat(dataReader, "IMP_TOT2");
            orden.IMP_TOT3 = MyHelpers.parseToFloat(dataReader, "IMP_TOT3");
            orden.IMP_TOT4 = MyHelpers.parseToFloat(dataReader, "IMP_TOT4");
            orden.DES_TOT = MyHelpers.parseToFloat(dataReader, "DES_TOT");
            orden.DES_FIN = MyHelpers.parseToFloat(dataReader, "DES_FIN");
            orden.TOT_IND = MyHelpers.parseToFloat(dataReader, "TOT_IND");
            orden.OBS_COND = MyHelpers.parseToString(dataReader, "OBS_COND");
            orden.CVE_OBS = MyHelpers.parseToInt(dataReader, "CVE_OBS");
            orden.NUM_ALMA = MyHelpers.parseToInt(dataReader, "NUM_ALMA");
            orden.ACT_CXP = MyHelpers.parseToString(dataReader, "ACT_CXP");
            orden.ACT_COI = MyHelpers.parseToString(dataReader, "ACT_COI");
            orden.NUM_MONED = MyHelpers.parseToInt(dataReader, "NUM_MONED");
            orden.TIPCAMB = MyHelpers.parseToInt(dataReader, "TIPCAMB");
            orden.ENLAZADO = MyHelpers.parseToString(dataReader, "ENLAZADO");
            orden.TIP_DOC_E = MyHelpers.parseToString(dataReader, "TIP_DOC_E");
            orden.NUM_PAGOS = MyHelpers.parseToInt(dataReader, "NUM_PAGOS");
            orden.FECHAELAB = MyHelpers.parseToDate(dataReader, "FECHAELAB");
            orden.SERIE = MyHelpers.parseToString(dataReader, "SERIE");
            orden.FOLIO = MyHelpers.parseToInt(dataReader, "FOLIO");
            orden.CTLPOL = MyHelpers.parseToInt(dataReader, "CTLPOL");
            orden.ESCFD = MyHelpers.parseToString(dataReader, "ESCFD");
            orden.CONTADO = MyHelpers.parseToString(dataReader, "CONTADO");
            orden.BLOQ = MyHelpers.parseToString(dataReader, "BLOQ");
            orden.DES_FIN_PORC = MyHelpers.parseToFloat(dataReader, "DES_FIN_PORC");
            orden.DES_TOT_PORC = MyHelpers.parseToFloat(dataReader, "DES_TOT_PORC");
            orden.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE");
            orden.TIP_DOC_ANT = MyHelpers.parseToString(dataReader, "TIP_DOC_ANT");
            orden.DOC_ANT = MyHelpers.parseToString(dataReader, "DOC_ANT");
            orden.TIP_DOC_SIG = MyHelpers.parseToString(dataReader, "TIP_DOC_SIG");
            orden.DOC_SIG = MyHelpers.parseToString(dataReader, "DOC_SIG");
            orden.FORMAENVIO = MyHelpers.parseToString(dataReader, "FORMAENVIO");
        }

        /// <summary>
        /// Builds an INSERT with 42 columns and 42 placeholders in the same order. Adding a column
        /// means changing both lists here and the parameter list in save.
        /// </summary>
        private string querySave()
        {
            string sql = "";
            string tableCOMPO = Concrete.FormatTableDatabase.getTableSae("COMPO");
            sql += string.Format("INSERT INTO {0}(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,SU_REFER,FECHA_DOC,FECHA_REC,FECHA_PAG,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,TOT_IND,OBS_COND,CVE_OBS,NUM_ALMA,ACT_CXP,ACT_COI,NUM_MONED,TIPCAMB,ENLAZADO,TIP_DOC_E,NUM_PAGOS,FECHAELAB,SERIE,FOLIO,CTLPOL,ESCFD,CONTADO,BLOQ,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,FORMAENVIO)", tableCOMPO);
            // No space comes before VALUES; the closing parenthesis of the column list is what
            // separates the two parts.
            sql += "VALUES (@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@SU_REFER,@FECHA_DOC,@FECHA_REC,@FECHA_PAG,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@TOT_IND,@OBS_COND,@CVE_OBS,@NUM_ALMA,@ACT_CXP,@ACT_COI,@NUM_MONED,@TIPCAMB,@ENLAZADO,@TIP_DOC_E,@NUM_PAGOS,@FECHAELAB,@SERIE,@FOLIO,@CTLPOL,@ESCFD,@CONTADO,@BLOQ,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,@FORMAENVIO)";
            return sql;
        }

        private string queryUpdateAfectacionFromCompra()
        {
            string tableCOMPO = Concrete.FormatTableDatabase.getTableSae("COMPO");
            string sql = "";
            // LTRIM on the stored key lets a trimmed CVE_DOC match keys saved with leading spaces.
            // queryCompo, queryUpdateAfectacionFromCancelacionCompra and queryUpdate match the
            // same way.
            sql += string.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO,TIP_DOC_E=@TIP_DOC_E WHERE LTRIM(CVE_DOC)=@CVE_DOC", tableCOMPO);
            return sql;
        }

        private string queryUpdateAfectacionFromCancelacionCompra()
        {
            string tableCOMPO = Concrete.FormatTableDatabase.getTableSae("COMPO");
            string sql = "";
            sql += string.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO WHERE LTRIM(CVE_DOC)=@CVE_DOC", tableCOMPO);
            return sql;
        }

        private string queryCompo()
        {
            string tableCOMPO = Concrete.FormatTableDatabase.getTableSae("COMPO");
            string sql = string.Format("SELECT * FROM {0} WHERE LTRIM(CVE_DOC) = @CVE_DOC", tableCOMPO);
            return sql;
        }

        /// <summary>
        /// The LEFT JOIN keeps documents whose CVE_CLPV has no matching PROV.CLAVE; for those rows
        /// NOMBRE_PROV comes back NULL.
        /// </summary>
        private string queryCompos()
        {
            string sql = "";
            string tableCOMPO = Concrete.FormatTableDatabase.getTableSae("COMPO");
            string tablePROV = Concrete.FormatTableDatabase.getTableSae("PROV");
            sql += "SELECT C.CVE_DOC,C.CVE_CLPV,P.NOMBRE AS NOMBRE_PROV,C.STATUS,";
            // Maps STATUS and ENLAZADO pairs to labels. For example, STATUS 'E' with ENLAZADO 'T'
            // gives 'Comprada', and STATUS 'C' gives 'CANCELADA' unless ENLAZADO is 'P'. A pair
            // that is not listed, such as 'E' with 'X', has no ELSE to catch it and yields NULL.
            sql += "(CASE ";
            sql += "WHEN C.STATUS='C' THEN  CASE WHEN C.ENLAZADO='P' THEN   'PEND.CANCELADA' ELSE 'CANCELADA' END ";
            sql += "WHEN C.STATUS='O' AND ENLAZADO='O' THEN 'Original'  ";
            sql += "WHEN C.STATUS='E' AND ENLAZADO='O' THEN 'Emitida' ";
            sql += "WHEN C.STATUS='O' AND ENLAZADO='T' THEN 'Comprada' ";
            sql += "WHEN C.STATUS='O' AND ENLAZADO='P' THEN 'Com.Parc' ";
            sql += "WHEN C.STATUS='E' AND ENLAZADO='P' THEN 'Com.Parc' ";
            sql += "WHEN C.STATUS='E' AND ENLAZADO='T' THEN 'Comprada' END)ESTATUS,";
            // ISNULL turns missing SU_REFER and DOC_SIG values into empty strings; the other
            // selected columns may still come back NULL.
            sql += "ISNULL(SU_REFER, '') SU_REFER,FECHA_DOC,OBS_COND, ";
            sql += "ISNULL(DOC_SIG,'') DOC_SIG,CAN_TOT ,DES_TOT ,IMP_TOT4 ,IMPORTE ";
            sql += string.Format("FROM {0} AS C ", tableCOMPO);
            sql += string.Format("LEFT JOIN {0} AS P ON C.CVE_CLPV=P.CLAVE ", tablePROV);
            sql += "ORDER BY CVE_DOC";
            return sql;
        }

        /// <summary>
        /// Only cancel uses this query; it changes STATUS and FECHA_CANCELA and nothing else.
        /// </summary>
        private string queryUpdate()
        {
            string tableCOMPO = Concrete.FormatTableDatabase.getTableSae("COMPO");
            string sql = string.Format("UPDATE {0} SET STATUS=@STATUS,FECHA_CANCELA=@FECHA_CANCELA WHERE LTRIM(CVE_DOC)=@CVE_DOC", tableCOMPO);
            return sql;
        }
    }
}
