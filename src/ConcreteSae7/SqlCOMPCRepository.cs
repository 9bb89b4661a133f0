/*
 * Reads and writes rows of the table that FormatTableDatabase.getTableSae resolves for "COMPC",
 * mapping them to and from COMPC objects, and loads each document's lines from the "PAR_COMPC"
 * table as PAR_COMPC objects. Each public method builds its SQL in a private query method, binds
 * its values as SqlParameters and runs it on an ISqlConnectionDB. Read callbacks fill one object
 * per row through readCOMPC or readParCompc. The insert, the updates and documentHasStatusCancel
 * use the connection given to the constructor, while getAll, getBy, getComprasBy and the line
 * loaders create a new SqlConnectionDB on each call. Those connection-field methods catch every
 * exception, print it to the console and return false.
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
using System.Linq;

namespace Model.ConcreteSae7
{
    /// <summary>
    /// Keeps only the connection used for writes and status checks, so an instance carries no
    /// document data between calls.
    /// </summary>
    public class SqlCOMPCRepository : ICOMPCRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// Passing nothing or null makes the repository create its own SqlConnectionDB; any other
        /// ISqlConnectionDB given here serves every method that uses connectionSql, but not the
        /// list readers.
        /// </summary>
        public SqlCOMPCRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Sets ENLAZADO and TIP_DOC_E on the row whose left-trimmed CVE_DOC equals the trimmed
        /// compo.CVE_DOC. Returns true when nonQuery reports at least one; any exception, including
        /// a null compo or CVE_DOC, is written to the console and gives false.
        /// </summary>
        public bool updateAfectacionFromDevolucion(COMPC compo, TipoAfectacionEnlazado tipoAfectacion)
        {
            bool status = false;
            try
            {
                // The enum is cast to char, so ENLAZADO receives the character whose code equals
                // the member's underlying value.
                char enlazado = (char)tipoAfectacion;
                string query = queryUpdateAfectacionFromDevolucion();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@ENLAZADO", enlazado));
                if (tipoAfectacion == TipoAfectacionEnlazado.Terminada)
                {
                    parameters.Add(new SqlParameter("@TIP_DOC_E", "d"));
                }
                else
                {
                    parameters.Add(new SqlParameter("@TIP_DOC_E", "d"));
                }

                // Trim pairs with LTRIM(CVE_DOC) in the query: a column value '  100' is
                // left-trimmed to '100' and matches a key ' 100 ' trimmed to '100'.
                parameters.Add(new SqlParameter("@CVE_DOC", compo.CVE_DOC.Trim()));
                int idTransaction = connectionSql.nonQuery(query, parameters);
                status = idTransaction >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return status;
        }

        /// <summary>
        /// Runs the same kind of update as updateAfectacionFromDevolucion, but the caller supplies
        /// ENLAZADO and TIP_DOC_E directly as strings; success and failure are reported the same
        /// way.
        /// </summary>
        public bool updateAfectacionFromCancelacionDevolucion(COMPC compc, string enlazado, string tipoDocumento)
        {
            bool status = false;
            try
            {
                string query = queryUpdateAfectacionFromCancelacionDevolucion();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@ENLAZADO", enlazado));
                parameters.Add(new SqlParameter("@CVE_DOC", compc.CVE_DOC.Trim()));
                parameters.Add(new SqlParameter("@TIP_DOC_E", tipoDocumento));
                int idTransaction = connectionSql.nonQuery(query, parameters);
                status = idTransaction >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return status;
        }

        /// <summary>
        /// Returns every document from queryCompc ordered by CVE_DOC, without lines. On top of
        /// readCOMPC it keeps ESTATUS, the label computed by the query's CASE, and NOMBRE_PROV from
        /// the joined table. Exceptions from the query are not caught here.
        /// </summary>
        public IEnumerable<COMPC> getAll()
        {
            List<COMPC> compras = new List<COMPC>();
            string query = queryCompc();
            SqlConnectionDB connection = new SqlConnectionDB();
            connection.query(query, delegate (IDataReader dataReader)
            {
                COMPC compc = new COMPC();
                readCOMPC(compc, dataReader);
                compc.ESTATUS = MyHelpers.parseToString(dataReader, "ESTATUS");
                compc.NOMBRE_PROV = MyHelpers.parseToString(dataReader, "NOMBRE_PROV");
                compras.Add(compc);
            });
            return compras;
        }

        public IEnumerable<COMPC> getBy(DateTime from, DateTime to)
        {
            List<COMPC> compras = new List<COMPC>();
            // Both bounds pass through MyHelpers.addTimeSpan, the upper one a second time with
            // 23:59:59, before queryCompc writes them as text into its FECHAELAB filter.
            from = MyHelpers.addTimeSpan(from, new TimeSpan(0, 0, 0));
            to = MyHelpers.addTimeSpan(to, new TimeSpan(0, 0, 0));
            to = MyHelpers.addTimeSpan(to, new TimeSpan(23, 59, 59));

            string query = queryCompc(from, to);
            SqlConnectionDB connection = new SqlConnectionDB();
            // Each row calls getArticulos from inside this callback, so n documents cost n+1
            // queries, each line query on its own new SqlConnectionDB.
            connection.query(query, delegate (IDataReader dataReader)
            {
                COMPC compc = new COMPC();
                readCOMPC(compc, dataReader);
                compc.Articulos = getArticulos(compc.CVE_DOC);
                compras.Add(compc);
            });

            return compras;
        }

        /// <summary>
        /// Returns the documents whose CVE_CLPV equals claveProveedor once leading spaces are
        /// removed from both sides, each with all of its lines from getArticulosCompletos, at one
        /// extra query per document.
        /// </summary>
        public IEnumerable<COMPC> getComprasBy(string claveProveedor)
        {
            List<COMPC> compras = new List<COMPC>();
            string query = queryCompcByProveedor();
            SqlConnectionDB connection = new SqlConnectionDB();
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_CLPV", claveProveedor));
            connection.query(query, delegate (IDataReader dataReader)
            {
                COMPC compc = new COMPC();
                readCOMPC(compc, dataReader);
                compc.Articulos = getArticulosCompletos(compc.CVE_DOC);
                compras.Add(compc);
            }, parameters);

            return compras;
        }

        /// <summary>
        /// Inserts compc as one new row across every column listed in querySave. Returns true when
        /// nonQuery reports at least one; any exception is printed to the console and gives false.
        /// </summary>
        public bool save(COMPC compc)
        {
            bool status = false;
            try
            {
                string query = querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@TIP_DOC", compc.TIP_DOC));
                parameters.Add(new SqlParameter("@CVE_DOC", compc.CVE_DOC));
                parameters.Add(new SqlParameter("@CVE_CLPV", compc.CVE_CLPV));
                parameters.Add(new SqlParameter("@STATUS", compc.STATUS));
                parameters.Add(new SqlParameter("@SU_REFER", compc.SU_REFER));
                // These three dates are sent as ToShortDateString text, so their form follows the
                // current culture's short date pattern and any time part is dropped.
                parameters.Add(new SqlParameter("@FECHA_DOC", compc.FECHA_DOC.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_REC", compc.FECHA_REC.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_PAG", compc.FECHA_PAG.ToShortDateString()));
                // A missing date has to become DBNull.Value, because a SqlParameter whose Value is
                // null counts as not supplied and makes the command fail.
                parameters.Add(new SqlParameter("@FECHA_CANCELA", compc.FECHA_CANCELA.HasValue ? (object)compc.FECHA_CANCELA.Value : DBNull.Value));
                // Only CAN_TOT, IMP_TOT1, IMP_TOT4, DES_TOT and IMPORTE are rounded to two
                // decimals by parseToFloatRound; the other amounts are sent as they stand on
                // compc.
                parameters.Add(new SqlParameter("@CAN_TOT", MyHelpers.parseToFloatRound(compc.CAN_TOT, 2)));
                parameters.Add(new SqlParameter("@IMP_TOT1", MyHelpers.parseToFloatRound(compc.IMP_TOT1, 2)));
                parameters.Add(new SqlParameter("@IMP_TOT2", compc.IMP_TOT2));
                parameters.Add(new SqlParameter("@IMP_TOT3", compc.IMP_TOT3));
                parameters.Add(new SqlParameter("@IMP_TOT4", MyHelpers.parseToFloatRound(compc.IMP_TOT4, 2)));
                parameters.Add(new SqlParameter("@DES_TOT", MyHelpers.parseToFloatRound(compc.DES_TOT, 2)));
                parameters.Add(new SqlParameter("@DES_FIN", compc.DES_FIN));
                parameters.Add(new SqlParameter("@TOT_IND", compc.TOT_IND));
                parameters.Add(new SqlParameter("@OBS_COND", compc.OBS_COND));
                parameters.Add(new SqlParameter("@CVE_OBS", compc.CVE_OBS));
                parameters.Add(new SqlParameter("@NUM_ALMA", compc.NUM_ALMA));
                parameters.Add(new SqlParameter("@ACT_CXP", compc.ACT_CXP));
                parameters.Add(new SqlParameter("@ACT_COI", compc.ACT_COI));
                parameters.Add(new SqlParameter("@ENLAZADO", compc.ENLAZADO));
                parameters.Add(new SqlParameter("@TIP_DOC_E", compc.TIP_DOC_E));
                parameters.Add(new SqlParameter("@NUM_MONED", compc.NUM_MONED));
                parameters.Add(new SqlParameter("@TIPCAMB", compc.TIPCAMB));
                parameters.Add(new SqlParameter("@NUM_PAGOS", compc.NUM_PAGOS));
                parameters.Add(new SqlParameter("@FECHAELAB", compc.FECHAELAB));
                parameters.Add(new SqlParameter("@SERIE", compc.SERIE));
                parameters.Add(new SqlParameter("@FOLIO", compc.FOLIO));
                parameters.Add(new SqlParameter("@CTLPOL", compc.CTLPOL));
                parameters.Add(new SqlParameter("@ESCFD", compc.ESCFD));
                parameters.Add(new SqlParameter("@CONTADO", compc.CONTADO));
                parameters.Add(new SqlParameter("@BLOQ", compc.BLOQ));
                parameters.Add(new SqlParameter("@DES_FIN_PORC", compc.DES_FIN_PORC));
                parameters.Add(new SqlParameter("@DES_TOT_PORC", compc.DES_TOT_PORC));
                parameters.Add(new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(compc.IMPORTE, 2)));
                parameters.Add(new SqlParameter("@TIP_DOC_ANT", compc.TIP_DOC_ANT));
                // Null strings become DBNull.Value for the same reason as FECHA_CANCELA; the cast
                // to object lets ?? combine a string with DBNull.
                parameters.Add(new SqlParameter("@DOC_ANT", compc.DOC_ANT ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@TIP_DOC_SIG", compc.TIP_DOC_SIG ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@DOC_SIG", compc.DOC_SIG ?? (object)DBNull.Value));
                int idTransaction = connectionSql.nonQuery(query, parameters);
                status = idTransaction >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return status;
        }

        /// <summary>
        /// Sets STATUS to "C" and FECHA_CANCELA to dateServer's short date text on the row whose
        /// left-trimmed CVE_DOC equals the trimmed cve_doc. Returns true when nonQuery reports more
        /// than zero; a null cve_doc throws inside the try and gives false.
        /// </summary>
        public bool cancel(string cve_doc, DateTime dateServer)
        {
            bool status = false;
            try
            {
                string query = queryUpdate();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@STATUS", "C"));
                parameters.Add(new SqlParameter("@FECHA_CANCELA", dateServer.ToShortDateString()));
                parameters.Add(new SqlParameter("@CVE_DOC", cve_doc.Trim()));
                int idTransaction = connectionSql.nonQuery(query, parameters);
                status = idTransaction > 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex));
            }
            return status;
        }

        /// <summary>
        /// Returns true when any row for cveDoc has STATUS "C" or ENLAZADO "P" or "T". It returns
        /// false when no row matches or the query throws. Unlike the updates, the key is compared
        /// exactly as given, with no trimming.
        /// </summary>
        public bool documentHasStatusCancel(string cveDoc)
        {
            bool statusCancel = false;
            try
            {
                string query = queryStatusDocument();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_DOC", cveDoc));
                // The flag starts false and is only ever set to true, so one qualifying row is
                // enough even when several rows share the key.
                connectionSql.query(query, delegate (IDataReader dataReader)
                {
                    string status = MyHelpers.parseToString(dataReader, "STATUS");
                    string enlazado = MyHelpers.parseToString(dataReader, "ENLAZADO");
                    if ((status.Equals("C") || enlazado.Equals("P")) || enlazado.Equals("T"))
                    {
                        statusCancel = true;
                    }
                }, parameters);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Ex: {0}", ex));
                statusCancel = false;
            }

            return statusCancel;
        }

        /// <summary>
        /// Loads the lines of one document whose TIPO_ELE is 'P', each joined to the "INVE" table
        /// on CVE_ART. A null key is sent as DBNull.Value, and since NULL never equals a column
        /// value in SQL, the list comes back empty.
        /// </summary>
        private List<PAR_COMPC> getArticulos(string cve_doc)
        {
            List<PAR_COMPC> listParCompc = new List<PAR_COMPC>();
            string query = queryParCompc();
            SqlConnectionDB connection = new SqlConnectionDB();
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", cve_doc ?? (object)DBNull.Value));
            connection.query(query, delegate (IDataReader dataReader)
            {
                PAR_COMPC parCompc = new PAR_COMPC();
                readParCompc(parCompc, dataReader);
                listParCompc.Add(parCompc);
            }, parameters);
            return listParCompc;
        }

        /// <summary>
        /// Works like getArticulos but selects every column of the lines table, with no join and no
        /// TIPO_ELE filter, so all lines of the document are returned.
        /// </summary>
        private List<PAR_COMPC> getArticulosCompletos(string cve_doc)
        {
            List<PAR_COMPC> listParCompc = new List<PAR_COMPC>();
            string query = queryParCompcDocEnlazado();
            SqlConnectionDB connection = new SqlConnectionDB();
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", cve_doc ?? (object)DBNull.Value));
            connection.query(query, delegate (IDataReader dataReader)
            {
                PAR_COMPC parCompc = new PAR_COMPC();
                readParCompc(parCompc, dataReader);
                listParCompc.Add(parCompc);
            }, parameters);
            return listParCompc;
        }


        /// <summary>
        /// Copies one reader row into compra field by field, passing 0 as the third argument of
        /// every parseToFloat and parseToInt call. getAll, getBy and getComprasBy share it, even
        /// though each of their queries returns a different column set.
        /// </summary>
        private void readCOMPC(COMPC compra, IDataReader dataReader)
        {
            compra.TIP_DOC = MyHelpers.parseToString(dataReader, "TIP_DOC");
            compra.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
            compra.CVE_CLPV = MyHelpers.parseToString(dataReader, "CVE_CLPV");
            compra.STATUS = MyHelpers.parseToString(dataReader, "STATUS");
            compra.SU_REFER = MyHelpers.parseToString(dataReader, "SU_REFER");
            compra.FECHA_DOC = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
            compra.FECHA_REC = MyHelpers.parseToDate(dataReader, "FECHA_REC");
            compra.FECHA_PAG = MyHelpers.parseToDate(dataReader, "FECHA_PAG");
            compra.FECHA_CANCELA = MyHelpers.parseToDate(dataReader, "FECHA_CANCELA");
            compra.CAN_TOT = MyHelpers.parseToFloat(dataReader, "CAN_TOT", 0);
            compra.IMP_TOT1 = MyHelpers.parseToFloat(dataReader, "IMP_TOT1", 0);
            compra.IMP_TOT2 = MyHelpers.parseToFloat(dataReader, "IMP_TOT2", 0);
            compra.IMP_TOT3 = MyHelpers.parseToFloat(dataReader, "IMP_TOT3", 0);
            compra.IMP_TOT4 = MyHelpers.parseToFloat(dataReader, "IMP_TOT4", 0);
            compra.DES_TOT = MyHelpers.parseToFloat(dataReader, "DES_TOT", 0);
            compra.DES_FIN = MyHelpers.parseToFloat(dataReader, "DES_FIN", 0);
            compra.TOT_IND = MyHelpers.parseToFloat(dataReader, "TOT_IND", 0);
            compra.OBS_COND = MyHelpers.parseToString(dataReader, "OBS_COND");
            compra.CVE_OBS = MyHelpers.parseToInt(dataReader, "CVE_OBS", 0);
            compra.NUM_ALMA = MyHelpers.parseToInt(dataReader, "NUM_ALMA", 0);
            compra.ACT_CXP = MyHelpers.parseToString(dataReader, "ACT_CXP");
            compra.ACT_COI = MyHelpers.parseToString(dataReader, "ACT_COI");
            compra.ENLAZADO = MyHelpers.parseToString(dataReader, "ENLAZADO");
            compra.TIP_DOC_E = MyHelpers.parseToString(dataReader, "TIP_DOC_E");
            compra.NUM_MONED = MyHelpers.parseToInt(dataReader, "NUM_MONED", 0);
            compra.TIPCAMB = MyHelpers.parseToFloat(dataReader, "TIPCAMB", 0);
            compra.NUM_PAGOS = MyHelpers.parseToInt(dataReader, "NUM_PAGOS", 0);
            compra.FECHAELAB = MyHelpers.parseToDate(dataReader, "FECHAELAB");
            compra.SERIE = MyHelpers.parseToString(dataReader, "SERIE");
            compra.FOLIO = MyHelpers.parseToInt(dataReader, "FOLIO", 0);
            compra.CTLPOL = MyHelpers.parseToInt(dataReader, "CTLPOL", 0);
            compra.ESCFD = MyHelpers.parseToString(dataReader, "ESCFD");
            compra.CONTADO = MyHelpers.parseToString(dataReader, "CONTADO");
            compra.BLOQ = MyHelpers.parseToString(dataReader, "");
            compra.DES_FIN_PORC = MyHelpers.parseToFloat(dataReader, "DES_FIN_PORC", 0);
            compra.DES_TOT_PORC = MyHelpers.parseToFloat(dataReader, "DES_TOT_PORC", 0);
            compra.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE", 0);
            compra.TIP_DOC_ANT = MyHelpers.parseToString(dataReader, "TIP_DOC_ANT");
            compra.DOC_ANT = MyHelpers.parseToString(dataReader, "DOC_ANT");
            compra.TIP_DOC_SIG = MyHelpers.parseToString(dataReader, "TIP_DOC_SIG");
            compra.DOC_SIG = MyHelpers.parseToString(dataReader, "DOC_SIG");
        }

        /// <summary>
        /// Fills one line object from the current row; getArticulos and getArticulosCompletos both
        /// rely on it.
        /// </summary>
        private void readParCompc(PAR_COMPC parCompc, IDataReader dataReader)
        {
            parCompc.CANT = MyHelpers.parseToFloat(dataReader, "CANT", 0);
            parCompc.UNI_VENTA = MyHelpers.parseToString(dataReader, "UNI_VENTA");
            parCompc.IMPU4 = MyHelpers.parseToFloat(dataReader, "IMPU4", 0);
            parCompc.IMPU1 = MyHelpers.parseToFloat(dataReader, "IMPU1", 0);
            parCompc.COST = MyHelpers.parseToFloat(dataReader, "COST", 0);
            parCompc.TOT_PARTIDA = MyHelpers.parseToFloat(dataReader, "TOT_PARTIDA", 0);
            parCompc.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
            parCompc.LIN_PROD = MyHelpers.parseToString(dataReader, "LIN_PROD");
            parCompc.TOT_PARTIDA = MyHelpers.parseToFloat(dataReader, "TOT_PARTIDA", 0);
            parCompc.DESCU = MyHelpers.parseToFloat(dataReader, "DESCU", 0);
        }

        //Consultas

        private string querySave()
        {
            // The column list and the VALUES list must keep the same order and count, and every
            // @name here needs a matching parameter added in save.
            string query = "";
            string compc = FormatTableDatabase.getTableSae("COMPC");
            query += string.Format("INSERT INTO {0}(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,SU_REFER,FECHA_DOC,FECHA_REC,FECHA_PAG,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,TOT_IND,OBS_COND,CVE_OBS,NUM_ALMA,ACT_CXP,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,SERIE,FOLIO,CTLPOL,ESCFD,CONTADO,BLOQ,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG)", compc);
            query += "VALUES (@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@SU_REFER,@FECHA_DOC,@FECHA_REC,@FECHA_PAG,@FECHA_CANCELA,@CAN_TOT,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@TOT_IND,@OBS_COND,@CVE_OBS,@NUM_ALMA,@ACT_CXP,@ACT_COI,@ENLAZADO,@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@SERIE,@FOLIO,@CTLPOL,@ESCFD,@CONTADO,@BLOQ,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG)";
            return query;
        }

        private string queryCompc()
        {
            string query = "";
            string compc = FormatTableDatabase.getTableSae("COMPC");
            string prov = FormatTableDatabase.getTableSae("PROV");
            query += "SELECT C.CVE_DOC,C.CVE_CLPV,P.NOMBRE AS NOMBRE_PROV,FECHA_PAG,";
            // The CASE has no ELSE, so any combination not listed yields NULL for ESTATUS, for
            // example STATUS 'E' with ENLAZADO 'T' but TIP_DOC_E other than 'd'.
            query += "(CASE ";
            query += "WHEN C.STATUS = 'C' THEN  'CANCELADA' ";
            query += "WHEN C.STATUS = 'E' AND ENLAZADO = 'O' THEN 'EMITIDA' ";
            query += "WHEN C.STATUS = 'E' AND C.TIP_DOC_E = 'd' AND ENLAZADO = 'T' THEN 'Devuelta' ";
            query += "WHEN C.STATUS = 'E' AND C.TIP_DOC_E = 'd' AND ENLAZADO = 'P' THEN 'Dev.Parc.'  END)  ";
            query += "AS ESTATUS,ISNULL(SU_REFER, '') SU_REFER,FECHA_DOC, ";
            query += "ISNULL(DOC_ANT, '') DOC_ANT,CAN_TOT ,DES_TOT ,IMP_TOT4 ,IMPORTE,C.STATUS,OBS_COND,C.CVE_OBS ";
            query += string.Format("FROM {0} AS C ", compc);
            // LEFT JOIN keeps documents whose CVE_CLPV has no row in the joined table; their
            // NOMBRE_PROV comes back NULL.
            query += string.Format("LEFT JOIN {0} AS P ON C.CVE_CLPV=P.CLAVE ", prov);
            query += "ORDER BY CVE_DOC";

            return query;
        }

        private string queryCompc(DateTime from, DateTime to)
        {
            string query = "";
            string compc = FormatTableDatabase.getTableSae("COMPC");
            query += string.Format("SELECT CVE_DOC,DES_TOT,IMPORTE,CAN_TOT FROM {0}", compc);
            // The dates are written into the SQL text in the form toFormatSAE returns, and rows
            // with STATUS 'C' are left out.
            query += string.Format(" WHERE FECHAELAB >= '{0}' AND FECHAELAB <= '{1}' AND STATUS != 'C'", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            return query;
        }

        private string queryParCompc()
        {
            string query = "";
            string parCompc = FormatTableDatabase.getTableSae("PAR_COMPC");
            string inve = FormatTableDatabase.getTableSae("INVE");
            // Only CVE_ART, TOT_PARTIDA, LIN_PROD and DESCU are selected, with CVE_ART and DESCU
            // qualified by the lines table name so they are not ambiguous after the join.
            query += string.Format("SELECT {0}.CVE_ART,TOT_PARTIDA,LIN_PROD,{1}.DESCU FROM {2}", parCompc, parCompc, parCompc);
            // LEFT JOIN keeps lines whose CVE_ART has no matching row in the "INVE" table.
            query += string.Format(" LEFT JOIN {0}", inve);
            query += string.Format(" ON {0}.CVE_ART = {1}.CVE_ART", inve, parCompc);
            query += " WHERE (CVE_DOC) = @CVE_DOC AND TIPO_ELE = 'P'";
            return query;
        }

        private string queryParCompcDocEnlazado()
        {
            string parCompc = FormatTableDatabase.getTableSae("PAR_COMPC");
            string query = string.Format("SELECT * FROM  {0} WHERE CVE_DOC=@CVE_DOC", parCompc);
            return query;
        }

        private string queryCompcByProveedor()
        {
            string compc = FormatTableDatabase.getTableSae("COMPC");
            // LTRIM on both sides lets ' P1' and 'P1' match; SQL Server's = on strings already
            // ignores trailing spaces.
            string query = string.Format("SELECT * FROM {0} WHERE LTRIM(CVE_CLPV) = LTRIM(@CVE_CLPV)", compc);
            return query;
        }

        private string queryUpdate()
        {
            string compc = FormatTableDatabase.getTableSae("COMPC");
            // The column is left-trimmed and compared with the key cancel has already trimmed, so
            // leading spaces stored in CVE_DOC do not block the match.
            string query = string.Format("UPDATE {0} SET STATUS=@STATUS,FECHA_CANCELA=@FECHA_CANCELA WHERE LTRIM(CVE_DOC)=@CVE_DOC", compc);
            return query;
        }

        private string queryStatusDocument()
        {
            string query = "";
            string compc = FormatTableDatabase.getTableSae("COMPC");
            // Compares CVE_DOC exactly, with no LTRIM, unlike the update queries.
            query += string.Format("SELECT STATUS,ENLAZADO FROM {0} WHERE CVE_DOC = @CVE_DOC", compc);
            return query;
        }

        private string queryUpdateAfectacionFromCancelacionDevolucion()
        {
            string compc = FormatTableDatabase.getTableSae("COMPC");
            string query = "";
            // Produces the same statement as queryUpdateAfectacionFromDevolucion; both set
            // ENLAZADO and TIP_DOC_E for the left-trimmed key.
            query += string.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO,TIP_DOC_E=@TIP_DOC_E WHERE LTRIM(CVE_DOC)=@CVE_DOC", compc);
            return query;
        }

        private string queryUpdateAfectacionFromDevolucion()
        {
            string compc = FormatTableDatabase.getTableSae("COMPC");
            string query = "";
            query += string.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO,TIP_DOC_E=@TIP_DOC_E WHERE LTRIM(CVE_DOC)=@CVE_DOC", compc);
            return query;
        }
    }
}
