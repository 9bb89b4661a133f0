/*
 * Writes, deletes and counts rows of the PAGA_DET table, whose full name comes from
 * FormatTableDatabase.getTableSae. Save binds all 31 columns of one PAGA_DET entity. delete
 * removes every row whose trimmed DOCTO matches a document number, and countRegistros counts the
 * rows for a REFER and CVE_PROV pair. Save and delete catch exceptions and report false, while
 * countRegistros lets them reach the caller.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlPAGA_DETRepository : IPAGA_DETRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// Falls back to a new SqlConnectionDB when no connection is supplied.
        /// </summary>
        public SqlPAGA_DETRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) { connectionSql = new SqlConnectionDB(); }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns true when the insert affected at least one row. Each parameter name here must
        /// match a placeholder in querySave.
        /// </summary>
        public bool Save(PAGA_DET paga_det)
        {
            bool operacion = false;
            try
            {
                string query = querySave();

                List<IDataParameter> parameters = new List<IDataParameter>();

                parameters.Add(new SqlParameter("@CVE_PROV", paga_det.CVE_PROV));
                parameters.Add(new SqlParameter("@REFER", paga_det.REFER));
                parameters.Add(new SqlParameter("@NUM_CPTO", paga_det.NUM_CPTO));
                parameters.Add(new SqlParameter("@NUM_CARGO", paga_det.NUM_CARGO));
                parameters.Add(new SqlParameter("@ID_MOV", paga_det.ID_MOV));
                // CVE_FOLIO, CTLPOL, CVE_BITA, CVE_AUT and REF_SIST may be null, so they are sent
                // as DBNull.Value. SqlClient treats a parameter whose Value is null as not
                // supplied and fails the command. The other properties are passed unchanged.
                parameters.Add(new SqlParameter("@CVE_FOLIO", (object)paga_det.CVE_FOLIO ?? System.DBNull.Value));
                parameters.Add(new SqlParameter("@CVE_OBS", paga_det.CVE_OBS));
                parameters.Add(new SqlParameter("@NO_FACTURA", paga_det.NO_FACTURA));
                parameters.Add(new SqlParameter("@DOCTO", paga_det.DOCTO));
                parameters.Add(new SqlParameter("@IMPORTE", paga_det.IMPORTE));
                parameters.Add(new SqlParameter("@FECHA_APLI", paga_det.FECHA_APLI));
                parameters.Add(new SqlParameter("@FECHA_VENC", paga_det.FECHA_VENC));
                parameters.Add(new SqlParameter("@AFEC_COI", paga_det.AFEC_COI));
                parameters.Add(new SqlParameter("@NUM_MONED", paga_det.NUM_MONED));
                parameters.Add(new SqlParameter("@TCAMBIO", paga_det.TCAMBIO));
                parameters.Add(new SqlParameter("@IMPMON_EXT", paga_det.IMPMON_EXT));
                parameters.Add(new SqlParameter("@FECHAELAB", paga_det.FECHAELAB));
                parameters.Add(new SqlParameter("@CTLPOL", (object)paga_det.CTLPOL ?? System.DBNull.Value));
                parameters.Add(new SqlParameter("@CVE_BITA", (object)paga_det.CVE_BITA ?? System.DBNull.Value));
                parameters.Add(new SqlParameter("@TIPO_MOV", paga_det.TIPO_MOV));
                parameters.Add(new SqlParameter("@SIGNO", paga_det.SIGNO));
                parameters.Add(new SqlParameter("@CVE_AUT", (object)paga_det.CVE_AUT ?? System.DBNull.Value));
                parameters.Add(new SqlParameter("@USUARIO", paga_det.USUARIO));
                parameters.Add(new SqlParameter("@REF_SIST", (object)paga_det.REF_SIST ?? System.DBNull.Value));
                parameters.Add(new SqlParameter("@NO_PARTIDA", paga_det.NO_PARTIDA));
                parameters.Add(new SqlParameter("@REFBANCO_ORIGEN", paga_det.REFBANCO_ORIGEN));
                parameters.Add(new SqlParameter("@REFBANCO_DEST", paga_det.REFBANCO_DEST));
                parameters.Add(new SqlParameter("@NUMCTAPAGO_ORIGEN", paga_det.NUMCTAPAGO_ORIGEN));
                parameters.Add(new SqlParameter("@NUMCTAPAGO_DESTINO", paga_det.NUMCTAPAGO_DESTINO));
                parameters.Add(new SqlParameter("@NUMCHEQUE", paga_det.NUMCHEQUE));
                parameters.Add(new SqlParameter("@BENEFICIARIO", paga_det.BENEFICIARIO));

                
                int affected = connectionSql.nonQuery(query,parameters);
                operacion = (affected >= 1);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error: {0}",ex);
            }
            return operacion;
        }

        /// <summary>
        /// Deletes all PAGA_DET rows for document docto and returns true only when at least one row
        /// was removed. No match, a null docto (Trim throws) or any database error returns false.
        /// </summary>
        public bool delete(string docto)
        {
            bool operation = true;
            try
            {
                string query = queryDelete();

                // Prints the statement to the console with the untrimmed docto pasted in. The
                // command that actually runs still uses the bound parameter.
                System.Console.WriteLine(query.Replace("@DOCTO",docto));

                List<IDataParameter> parameters = new List<IDataParameter>();
                // The value is trimmed here, and the query applies LTRIM to the column, so leading
                // spaces on either side don't prevent a match; for example, a stored "   123"
                // matches a docto of "123 ".
                parameters.Add(new SqlParameter("@DOCTO", docto.Trim()));

                int affected = connectionSql.nonQuery(query, parameters);
                operation = (affected > 0);

            }
            catch (Exception ex)
            {
                operation = false;
                System.Console.WriteLine(string.Format("Error: {0}", ex));
            }
            return operation;
        }

        /// <summary>
        /// Counts rows with the given REFER and CVE_PROV. count stays 0 if the reader callback
        /// doesn't run, and exceptions are not caught here.
        /// </summary>
        public int countRegistros(string refer, string cveProv)
        {
            int count = 0;
            string query = queryCount();

            List<IDataParameter> parameters = new List<IDataParameter>();

            parameters.Add(new SqlParameter("@REFER", refer));
            parameters.Add(new SqlParameter("@CVE_PROV", cveProv));

            connectionSql.query(query,dataReader =>
            {
                count = dataReader.parseToInt("COUNT",0);
            },parameters);
            return count;
        }

        private string queryDelete()
        {
            string paga_det = FormatTableDatabase.getTableSae("PAGA_DET");
            string query = "";

            // CONVERT to VARCHAR without a length gives at most 30 characters, so only the first
            // 30 characters of @DOCTO take part in the comparison.
            query += string.Format("DELETE {0} WHERE LTRIM(DOCTO)=CONVERT(VARCHAR,@DOCTO);", paga_det);

            return query;
        }

        /// <summary>
        /// The column list and the VALUES list follow the same order as the parameters in Save,
        /// because SQL pairs the two lists by position.
        /// </summary>
        private string querySave()
        {
            string query = "";
            string paga_det = FormatTableDatabase.getTableSae("PAGA_DET");
            query += string.Format("INSERT INTO {0}(",paga_det);
            query += "CVE_PROV,REFER,NUM_CPTO,NUM_CARGO,ID_MOV,CVE_FOLIO,CVE_OBS,NO_FACTURA,DOCTO,IMPORTE,FECHA_APLI,FECHA_VENC,AFEC_COI,NUM_MONED,TCAMBIO,IMPMON_EXT,FECHAELAB,CTLPOL,CVE_BITA,TIPO_MOV,SIGNO,CVE_AUT,USUARIO,REF_SIST,NO_PARTIDA,REFBANCO_ORIGEN,REFBANCO_DEST,NUMCTAPAGO_ORIGEN,NUMCTAPAGO_DESTINO,NUMCHEQUE,BENEFICIARIO)";
            query += "VALUES(";
            query += "@CVE_PROV,@REFER,@NUM_CPTO,@NUM_CARGO,@ID_MOV,@CVE_FOLIO,@CVE_OBS,@NO_FACTURA,@DOCTO,@IMPORTE,@FECHA_APLI,@FECHA_VENC,@AFEC_COI,@NUM_MONED,@TCAMBIO,@IMPMON_EXT,@FECHAELAB,@CTLPOL,@CVE_BITA,@TIPO_MOV,@SIGNO,@CVE_AUT,@USUARIO,@REF_SIST,@NO_PARTIDA,@REFBANCO_ORIGEN,@REFBANCO_DEST,@NUMCTAPAGO_ORIGEN,@NUMCTAPAGO_DESTINO,@NUMCHEQUE,@BENEFICIARIO)";
            return query;
        }

        private string queryCount()
        {
            string query = "";
            string paga_det = FormatTableDatabase.getTableSae("PAGA_DET");
            // countRegistros reads the result through this COUNT alias with parseToInt.
            query += string.Format("SELECT COUNT(*) AS COUNT FROM {0} ",paga_det);
            query += "WHERE REFER=@REFER AND CVE_PROV=@CVE_PROV";
            return query; ;
        }
    }
}
