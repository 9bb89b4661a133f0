/*
 * Reads and writes purchase documents in the SAE COMPC table, and their lines from PAR_COMPC,
 * using SQL built by the private query methods at the bottom of the class. Write methods pass
 * SqlParameter lists to the ISqlConnectionDB's nonQuery and return true when one or more rows
 * changed. Their exceptions are printed to the console and become false, so a failure and a key
 * that matched nothing look the same to the caller. Read methods map each reader row to an entity
 * in a callback, using the MyHelpers parsers. documentHasStatusCancel and the ESTATUS listing read
 * back the ENLAZADO and TIP_DOC_E set by the afectacion updates and the STATUS set by cancel.
 */
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Model.Abstract;
using Model.Entities;
using Model.Shared;

namespace Model.Concrete
{
    public class SqlCOMPCRepository : ICOMPCRepository
    {
        #region Atributos

        /// <summary>
        /// Connection used by the afectacion updates, save, cancel, the status check and
        /// getComprasBy; it is set once in the constructor and is not null afterwards.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        #endregion Atributos

        #region Constructores

        public SqlCOMPCRepository(ISqlConnectionDB connectionSql = null)
        {
            // A null argument, which is also the default, makes the repository build its own
            // Shared.SqlConnectionDB, so callers pass a connection only to substitute one.
            if (connectionSql == null)
            {
                connectionSql = new Shared.SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        #endregion Constructores

        #region ICOMPCRepository Members

        /// <summary>
        /// Terminación o afectación parcial de Una sola Devolución del cliente
        /// </summary>
        /// <param name="compo"></param>
        /// <param name="tipoAfectacion"></param>
        /// <returns></returns>
        public Boolean updateAfectacionFromDevolucion(COMPC compo, TipoAfectacionEnlazado tipoAfectacion)
        {
            Boolean afectacion = false;
            try
            {
                // ENLAZADO receives the enum member's underlying value converted to a char, so the
                // stored code is whatever character that value is.
                Char enlazado = (Char)tipoAfectacion;
                String query = queryUpdateAfectacionFromDevolucion();
                List<IDataParameter> parameters_compc = new List<IDataParameter>();
                parameters_compc.Add(new SqlParameter("@ENLAZADO", enlazado));
                // Terminada stores TIP_DOC_E as lowercase 'c' and every other member stores 'O',
                // always alongside the ENLAZADO code above.
                if (tipoAfectacion == TipoAfectacionEnlazado.Terminada)
                {
                    parameters_compc.Add(new SqlParameter("@TIP_DOC_E", "c"));
                }
                else
                {
                    parameters_compc.Add(new SqlParameter("@TIP_DOC_E", "O"));
                }
                // The key is sent as given while the UPDATE compares it with LTRIM(CVE_DOC), so a
                // key carrying leading spaces matches nothing and the method returns false.
                parameters_compc.Add(new SqlParameter("@CVE_DOC", compo.CVE_DOC));
                int resultado = connectionSql.nonQuery(query, parameters_compc);
                // One or more updated rows count as success, so several rows sharing the key also
                // give true.
                afectacion = resultado >= 1;
            }
            catch (Exception ex)
            {
                // An error in building the parameters or running the statement ends here and
                // leaves afectacion false.
                Console.WriteLine("Error: {0}", ex);
            }
            return afectacion;
        }

        /// <summary>
        /// Writes the caller's ENLAZADO and TIP_DOC_E strings unchanged, with no enum mapping,
        /// using the same UPDATE text as updateAfectacionFromDevolucion. It returns true when any
        /// row changed and false when nothing matched or an exception occurred.
        /// </summary>
        public bool updateAfectacionFromCancelacionDevolucion(COMPC compc, string enlazado, string tipoDocumento)
        {
            Boolean afectacion = false;
            try
            {
                String query = queryUpdateAfectacionFromCancelacionDevolucion();
                List<IDataParameter> parameters_compc = new List<IDataParameter>();
                parameters_compc.Add(new SqlParameter("@ENLAZADO", enlazado));
                // Trim strips both ends so the key lines up with LTRIM(CVE_DOC) in the WHERE. A
                // null compc or CVE_DOC throws here, is caught below, and gives false.
                parameters_compc.Add(new SqlParameter("@CVE_DOC", compc.CVE_DOC.Trim()));
                parameters_compc.Add(new SqlParameter("@TIP_DOC_E", tipoDocumento));
                int resultado = connectionSql.nonQuery(query, parameters_compc);
                afectacion = resultado >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return afectacion;
        }

        /// <summary>
        /// Recupera todas las compras realizadas de la base de datos
        /// SAE
        /// </summary>
        /// <returns>Colección genérica con COMPC registrados</returns>
        public IEnumerable<COMPC> getAll()
        {
            // Rows arrive ordered by CVE_DOC. ESTATUS is the text label computed in SQL, not the
            // raw STATUS code, and it is null for rows that no CASE branch matches.
            List<COMPC> compras = new List<COMPC>();
            var query = queryCompc();
            var db = new Shared.SqlConnectionDB();
            // The callback runs once per row, so the list holds every COMPC row, cancelled ones
            // included. Only header fields are filled, and Articulos stays as the constructor left
            // it.
            db.query(query, (dataReader) =>
            {
                COMPC compc = new COMPC();
                compc.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                compc.CVE_CLPV = MyHelpers.parseToString(dataReader, "CVE_CLPV");
                compc.ESTATUS = MyHelpers.parseToString(dataReader, "ESTATUS");
                compc.SU_REFER = MyHelpers.parseToString(dataReader, "SU_REFER");
                compc.FECHA_DOC = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
                compc.DOC_ANT = MyHelpers.parseToString(dataReader, "DOC_ANT");
                compc.CAN_TOT = MyHelpers.parseToFloat(dataReader, "CAN_TOT");
                compc.DES_TOT = MyHelpers.parseToFloat(dataReader, "DES_TOT");
                compc.IMP_TOT4 = MyHelpers.parseToFloat(dataReader, "IMP_TOT4");
                compc.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE");
                compras.Add(compc);
            });
            return compras;
        }

        /// <summary>
        /// Regresa todas las compras realizadas en base de datos SAE de acuerdo a un rango de fechas
        /// </summary>
        /// <param name="from">Fecha de inicio</param>
        /// <param name="to">Fecha fin</param>
        /// <returns>Colección genérica con COMPC registrados</returns>
        public IEnumerable<COMPC> getBy(DateTime from, DateTime to)
        {
            List<COMPC> compras = new List<COMPC>();

            // Both bounds pass through MyHelpers.addTimeSpan, and the upper bound goes through it
            // a second time with 23:59:59. queryCompc(from, to) then keeps rows whose FECHAELAB
            // lies between them, with both ends inclusive.
            from = MyHelpers.addTimeSpan(from, new TimeSpan(0, 0, 0));
            to = MyHelpers.addTimeSpan(to, new TimeSpan(0, 0, 0));
            to = MyHelpers.addTimeSpan(to, new TimeSpan(23, 59, 59));

            // The dates are written into the SQL text by MyHelpers.toFormatSAE rather than sent as
            // parameters, so the server must be able to parse the format that helper produces.
            var query = queryCompc(from, to);
            var db = new Shared.SqlConnectionDB();
            // For each purchase row the callback calls getArticulos, which runs a separate
            // PAR_COMPC query on a newly created connection. A range with 50 purchases therefore
            // issues 51 queries.
            db.query(query, (dataReader) =>
            {
                COMPC compc = new COMPC();
                compc.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                compc.DES_TOT = MyHelpers.parseToFloat(dataReader, "DES_TOT");
                compc.DES_FIN = MyHelpers.parseToFloat(dataReader, "DES_FIN");
                compc.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE");
                compc.CAN_TOT = MyHelpers.parseToFloat(dataReader, "CAN_TOT");
                compc.Articulos = getArticulos(compc.CVE_DOC);
                compras.Add(compc);
            });
            return compras;
        }

        /// <summary>
        /// A supplier's purchases with all their lines. The SAE 7 repository reads the same COMPC
        /// table already, so this hands the call to it.
        /// </summary>
        public IEnumerable<COMPC> getComprasBy(string claveProveedor)
        {
            // The injected connection is passed on, so the ConcreteSae7 repository reads through
            // the same ISqlConnectionDB instance.
            return new ConcreteSae7.SqlCOMPCRepository(connectionSql).getComprasBy(claveProveedor);
        }

        /// <summary>
        /// Guardar Compras realizadas en SAE Database
        /// </summary>
        /// <param name="compc">COMPC entity</param>
        /// <returns>True si se guardaron en base de datos SAE</returns>
        public bool save(COMPC compc)
        {
            Boolean save = false;
            try
            {
                // Each @name below must match a placeholder in querySave's VALUES list. SqlClient
                // binds parameters by name, so their order does not matter, but a missing name
                // makes the INSERT fail and save returns false.
                var query = querySave();
                // FECHA_PAG is sent as ToShortDateString text, which follows the current culture.
                // FECHA_CANCELA and DOC_SIG become DBNull when they are null. CAN_TOT, IMP_TOT4
                // and IMPORTE go through MyHelpers.parseToFloatRound with 2, while the other
                // amounts go as stored.
                List<IDataParameter> parameters = new List<IDataParameter>{
                    new SqlParameter("@TIP_DOC", compc.TIP_DOC),
                    new SqlParameter("@CVE_DOC", compc.CVE_DOC),
                    new SqlParameter("@CVE_CLPV",compc.CVE_CLPV),
                    new SqlParameter("@STATUS",compc.STATUS),
                    new SqlParameter("@SU_REFER",compc.SU_REFER),
                    new SqlParameter("@FECHA_DOC", compc.FECHA_DOC),
                    new SqlParameter("@FECHA_REC",compc.FECHA_REC),
                    new SqlParameter("@FECHA_PAG",compc.FECHA_PAG.ToShortDateString()),
                    new SqlParameter("@FECHA_CANCELA",compc.FECHA_CANCELA ?? (object)DBNull.Value),
                    new SqlParameter("@CAN_TOT",MyHelpers.parseToFloatRound(compc.CAN_TOT, 2)),
                    new SqlParameter("@IMP_TOT1",compc.IMP_TOT1),
                    new SqlParameter("@IMP_TOT2",compc.IMP_TOT2),
                    new SqlParameter("@IMP_TOT3",compc.IMP_TOT3),
                    new SqlParameter("@IMP_TOT4",MyHelpers.parseToFloatRound(compc.IMP_TOT4, 2)),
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
                    new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(compc.IMPORTE, 2)),
                    new SqlParameter("@TIP_DOC_ANT",compc.TIP_DOC_ANT),
                    new SqlParameter("@DOC_ANT",compc.DOC_ANT),
                    new SqlParameter("@TIP_DOC_SIG",compc.TIP_DOC_SIG),
                    new SqlParameter("@DOC_SIG",compc.DOC_SIG ?? (object)DBNull.Value)
                };
                var resultado = connectionSql.nonQuery(query, parameters);
                // save is true when nonQuery reports one or more rows for the single-row INSERT.
                save = resultado >= 1;
            }
            catch (Exception ex)
            {
                // A failing INSERT ends here; only the console sees the exception, and the caller
                // gets false.
                Console.WriteLine("Error: {0}", ex);
            }
            return save;
        }

        /// <summary>
        /// Cancela compras EN BASE DE DATOS SAE
        /// </summary>
        /// <param name="cve_doc">Clave del documento</param>
        /// <param name="dateServer">Fecha de cancelació actual (Fecha servidor)</param>
        /// <returns>¿Actualización realizada?</returns>
        public bool cancel(string cve_doc, DateTime dateServer)
        {
            Boolean save = false;
            try
            {
                // Sets STATUS to 'C' and FECHA_CANCELA to the server date as short-date text,
                // matching LTRIM(CVE_DOC) against the trimmed key. Afterwards
                // documentHasStatusCancel reports the document as cancelled, and queryCompc lists
                // it as CANCELADA.
                var query = queryUpdate();
                // Trim is evaluated inside the try, so a null cve_doc throws there and the method
                // returns false instead of propagating the exception.
                List<IDataParameter> parameters = new List<IDataParameter>{
                    new SqlParameter("@STATUS", "C"),
                    new SqlParameter("@FECHA_CANCELA", dateServer.ToShortDateString()),
                    new SqlParameter("@CVE_DOC", cve_doc.Trim())
                };
                var resultado = connectionSql.nonQuery(query, parameters);
                save = resultado > 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex));
            }
            return save;
        }

        /// <summary>
        /// Determina si una compra ya se encuentra cancelada o un una devolución se encuentra terminada o parcialmente afectada
        /// </summary>
        /// <param name="cveDoc">Clave de documento</param>
        /// <returns></returns>
        public Boolean documentHasStatusCancel(string cveDoc)
        {
            Boolean statusCancel = false;
            try
            {
                // Matches CVE_DOC exactly, without the LTRIM that the UPDATE queries use, so
                // cveDoc must carry any leading spaces stored in the column.
                var query = queryStatusDocument();
                List<IDataParameter> parameters = new List<IDataParameter>
                {
                        new SqlParameter("@CVE_DOC", cveDoc)
                };
                // The callback only ever sets the flag to true, so any returned row with STATUS
                // 'C' or ENLAZADO 'P' or 'T' makes the result true, and no rows gives false. For
                // example, STATUS 'E' with ENLAZADO 'O' stays false.
                connectionSql.query(query, (dataReader) =>
                {
                    String status = MyHelpers.parseToString(dataReader, "STATUS");
                    String enlazado = MyHelpers.parseToString(dataReader, "ENLAZADO");
                    if (status.Equals("C") || enlazado.Equals("P") || enlazado.Equals("T"))
                    {
                        statusCancel = true;
                    }
                }, parameters);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Ex: {0}", ex));
                // A query or parsing error also reports false, the same answer as a document that
                // is not cancelled or affected.
                statusCancel = false;
            }
            return statusCancel;
        }
        #endregion

        #region Métodos Privados

        /// <summary>
        /// Obtener partida de compra
        /// </summary>
        /// <param name="cve_doc">String</param>
        /// <returns>List<PAR_COMPC></returns>
        private List<PAR_COMPC> getArticulos(string cve_doc)
        {
            List<PAR_COMPC> listParCompc = new List<PAR_COMPC>();
            var query = queryParCompc();
            List<IDataParameter> parameters = new List<IDataParameter>
            {
                new SqlParameter("@CVE_DOC", (object)cve_doc ?? DBNull.Value)
            };
            var db = new Shared.SqlConnectionDB();
            db.query(query, (dataReader) =>
            {
                // Because of the LEFT JOIN, lines whose article has no INVE row still arrive, and
                // any selected columns that come from INVE are NULL when passed to the MyHelpers
                // parsers.
                PAR_COMPC parCompc = new PAR_COMPC();
                parCompc.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
                parCompc.LIN_PROD = MyHelpers.parseToString(dataReader, "LIN_PROD");
                parCompc.TOT_PARTIDA = MyHelpers.parseToFloat(dataReader, "TOT_PARTIDA");
                parCompc.DESCU = MyHelpers.parseToFloat(dataReader, "DESCU");
                // The day's entries (TransferenciaEntradasServices) read these too.
                parCompc.CANT = MyHelpers.parseToFloat(dataReader, "CANT");
                parCompc.NUM_ALM = MyHelpers.parseToInt(dataReader, "NUM_ALM");
                parCompc.UNI_VENTA = MyHelpers.parseToString(dataReader, "UNI_VENTA");
                parCompc.CVE_ESQ = MyHelpers.parseToInt(dataReader, "CVE_ESQ");
                parCompc.DESCR_ART = MyHelpers.parseToString(dataReader, "DESCR_ART");
                listParCompc.Add(parCompc);
            }, parameters);
            return listParCompc;
        }

        #region Consultas Sql

        /// <summary>
        /// Query guardar en compcs
        /// </summary>
        /// <returns></returns>
        private String querySave()
        {
            // Lists 41 columns, with the VALUES placeholders in the same order; each placeholder
            // needs a SqlParameter of the same name in save.
            string query = "";
            // The physical table name comes from FormatTableDatabase.getTableSae and is formatted
            // into the text, because SQL parameters cannot stand for table names.
            var COMPC = FormatTableDatabase.getTableSae("COMPC");
            query += string.Format("INSERT INTO {0}(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,SU_REFER,FECHA_DOC,FECHA_REC,FECHA_PAG,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,TOT_IND,OBS_COND,CVE_OBS,NUM_ALMA,ACT_CXP,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,SERIE,FOLIO,CTLPOL,ESCFD,CONTADO,BLOQ,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG)", COMPC);
            query += "VALUES (@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@SU_REFER,@FECHA_DOC,@FECHA_REC,@FECHA_PAG,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@TOT_IND,@OBS_COND,@CVE_OBS,@NUM_ALMA,@ACT_CXP,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@SERIE,@FOLIO,@CTLPOL,@ESCFD,@CONTADO,@BLOQ,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG)";
            return query;
        }

        /// <summary>
        /// Query para recuperar todas las compras realizadas
        /// </summary>
        /// <returns>String</returns>
        private String queryCompc()
        {
            string query = "";
            string tablaCompc = FormatTableDatabase.getTableSae("COMPC");
            query += "SELECT C.CVE_DOC,C.CVE_CLPV,";
            // STATUS 'C' gives CANCELADA, and STATUS 'E' with ENLAZADO 'O' gives EMITIDA. With
            // STATUS 'E' and TIP_DOC_E 'd', ENLAZADO 'T' gives Devuelta and 'P' gives Dev.Parc.
            // Any other combination yields NULL, because the CASE has no ELSE.
            query += "(CASE ";
            query += "WHEN C.STATUS = 'C' THEN  'CANCELADA' ";
            query += "WHEN C.STATUS = 'E' AND ENLAZADO = 'O' THEN 'EMITIDA' ";
            query += "WHEN C.STATUS = 'E' AND C.TIP_DOC_E = 'd' AND ENLAZADO = 'T' THEN 'Devuelta' ";
            query += "WHEN C.STATUS = 'E' AND C.TIP_DOC_E = 'd' AND ENLAZADO = 'P' THEN 'Dev.Parc.'  END)  ";
            // ISNULL turns a missing SU_REFER or DOC_ANT into an empty string, so the mapped
            // entity gets '' rather than a database null.
            query += "ESTATUS,ISNULL(SU_REFER, '') SU_REFER,FECHA_DOC, ";
            query += "ISNULL(DOC_ANT, '') DOC_ANT,CAN_TOT ,DES_TOT ,IMP_TOT4 ,IMPORTE ";
            query += string.Format("FROM {0} AS C ", tablaCompc);
            query += "ORDER BY CVE_DOC";
            return query;
        }

        /// <summary>
        /// Métodos para consultar las compras en el formato de fechas esperado por la base de datos
        /// </summary>
        /// <param name="from">Fecha de inicio</param>
        /// <param name="to">Fecha final</param>
        /// <returns></returns>
        private String queryCompc(DateTime from, DateTime to)
        {
            string query = "";
            string tablaCompc = FormatTableDatabase.getTableSae("COMPC");
            query += string.Format("SELECT CVE_DOC,DES_TOT,IMPORTE,CAN_TOT FROM {0}", tablaCompc);
            // Filters on FECHAELAB, not FECHA_DOC, and drops cancelled rows (STATUS 'C'). The
            // bounds are quoted literals rather than parameters.
            query += string.Format(" WHERE FECHAELAB >= '{0}' AND FECHAELAB <= '{1}' AND STATUS != 'C'", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            return query;
        }

        /// <summary>
        /// Query para recuepar los artículos de una compra realizada a proveedor
        /// </summary>
        /// <returns></returns>
        private String queryParCompc()
        {
            String query = "";
            string parCompc = FormatTableDatabase.getTableSae("PAR_COMPC");
            string inve = FormatTableDatabase.getTableSae("INVE");
            // The ON clause shows that CVE_ART exists in both tables, so it is qualified with
            // PAR_COMPC, as is DESCU. The unqualified columns must each exist in only one of the
            // two joined tables, or SQL Server rejects them as ambiguous.
            query += string.Format("SELECT {0}.CVE_ART,TOT_PARTIDA,LIN_PROD,{1}.DESCU,CANT,NUM_ALM,UNI_VENTA,CVE_ESQ,DESCR_ART FROM {2}", parCompc, parCompc, parCompc);
            query += string.Format(" LEFT JOIN {0}", inve);
            query += string.Format(" ON {0}.CVE_ART = {1}.CVE_ART", inve, parCompc);
            // TIPO_ELE = 'P' limits which lines are returned, and the parentheses around CVE_DOC
            // do not change the comparison.
            query += " WHERE (CVE_DOC) = @CVE_DOC AND TIPO_ELE = 'P'";
            return query;
        }

        /// <summary>
        /// Método para cambiar status de compra
        /// </summary>
        /// <returns></returns>
        private String queryUpdate()
        {
            string tabla = FormatTableDatabase.getTableSae("COMPC");
            // LTRIM on the column lets a key stored with leading spaces match the trimmed value
            // that cancel sends.
            string query = string.Format("UPDATE {0} SET STATUS=@STATUS,FECHA_CANCELA=@FECHA_CANCELA WHERE LTRIM(CVE_DOC)=@CVE_DOC", tabla);
            return query;
        }

        private String queryStatusDocument()
        {
            string query = "";
            string tabla = FormatTableDatabase.getTableSae("COMPC");
            // Returns only STATUS and ENLAZADO, the two columns documentHasStatusCancel tests.
            query += string.Format("SELECT STATUS,ENLAZADO FROM {0} WHERE CVE_DOC = @CVE_DOC", tabla);
            return query;
        }

        private String queryUpdateAfectacionFromCancelacionDevolucion()
        {
            string compc = FormatTableDatabase.getTableSae("COMPC");
            String query = "";
            // Produces the same text as queryUpdateAfectacionFromDevolucion: both set ENLAZADO and
            // TIP_DOC_E together and match on LTRIM(CVE_DOC).
            query += string.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO,TIP_DOC_E=@TIP_DOC_E WHERE LTRIM(CVE_DOC)=@CVE_DOC", compc);
            return query;
        }

        private String queryUpdateAfectacionFromDevolucion()
        {
            String compc = FormatTableDatabase.getTableSae("COMPC");
            String query = "";
            query += string.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO,TIP_DOC_E=@TIP_DOC_E WHERE LTRIM(CVE_DOC)=@CVE_DOC", compc);
            return query;
        }
        #endregion

        #endregion Métodos Privados
    }
}
