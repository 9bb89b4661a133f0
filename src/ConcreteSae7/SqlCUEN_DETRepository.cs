/*
 * Writes, deletes and counts rows of the CUEN_DET table through an ISqlConnectionDB, using the
 * table name from FormatTableDatabase.getTableSae. save binds each entity field to a named
 * parameter for the INSERT text built by querySave. delete removes the rows that match a document,
 * reference and client. countRegistros runs the COUNT built by queryCount for a reference and
 * client. save and delete catch any exception, print it and return false, while countRegistros
 * lets exceptions reach the caller.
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
    public class SqlCUEN_DETRepository : ICUEN_DETRepository
    {
        /// <summary>
        /// Set once in the constructor and shared by every query and command this repository runs.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// Passing no connection, or null, falls back to a new SqlConnectionDB, so callers can
        /// inject their own connection while other callers get the default one.
        /// </summary>
        public SqlCUEN_DETRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Inserts one row built from cuenDet and returns true when the command reports at least
        /// one affected row; any exception, including one from a null cuenDet, is written to the
        /// console and gives false.
        /// </summary>
        public bool save(CUEN_DET cuenDet)
        {
            bool save = false;

            try
            {
                string query = querySave();

                // Parameters are bound by name to the placeholders in querySave, so their order
                // here does not matter, but each name added here must also appear there.
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_CLIE", cuenDet.CVE_CLIE));
                parameters.Add(new SqlParameter("@REFER", cuenDet.REFER));
                parameters.Add(new SqlParameter("@ID_MOV", cuenDet.ID_MOV));
                parameters.Add(new SqlParameter("@NUM_CPTO", cuenDet.NUM_CPTO));
                parameters.Add(new SqlParameter("@NUM_CARGO", cuenDet.NUM_CARGO));
                parameters.Add(new SqlParameter("@CVE_OBS", cuenDet.CVE_OBS));
                parameters.Add(new SqlParameter("@NO_FACTURA", cuenDet.NO_FACTURA));
                parameters.Add(new SqlParameter("@DOCTO", cuenDet.DOCTO));
                parameters.Add(new SqlParameter("@IMPORTE", cuenDet.IMPORTE));
                parameters.Add(new SqlParameter("@FECHA_APLI", cuenDet.FECHA_APLI));
                parameters.Add(new SqlParameter("@FECHA_VENC", cuenDet.FECHA_VENC));
                parameters.Add(new SqlParameter("@AFEC_COI", cuenDet.AFEC_COI));
                parameters.Add(new SqlParameter("@STRCVEVEND", cuenDet.STRCVEVEND));
                parameters.Add(new SqlParameter("@NUM_MONED", cuenDet.NUM_MONED));
                parameters.Add(new SqlParameter("@TCAMBIO", cuenDet.TCAMBIO));
                parameters.Add(new SqlParameter("@IMPMON_EXT", cuenDet.IMPMON_EXT));
                parameters.Add(new SqlParameter("@FECHAELAB", cuenDet.FECHAELAB));
                parameters.Add(new SqlParameter("@CTLPOL", cuenDet.CTLPOL));
                // ADO.NET does not send a parameter whose Value is null, so nullable fields are
                // swapped for DBNull.Value to store SQL NULL instead of making the insert fail for
                // a missing parameter.
                parameters.Add(new SqlParameter("@CVE_FOLIO", cuenDet.CVE_FOLIO == null ? (object)DBNull.Value : cuenDet.CVE_FOLIO));
                parameters.Add(new SqlParameter("@TIPO_MOV", cuenDet.TIPO_MOV));
                parameters.Add(new SqlParameter("@CVE_BITA", cuenDet.CVE_BITA));
                parameters.Add(new SqlParameter("@SIGNO", cuenDet.SIGNO));
                parameters.Add(new SqlParameter("@CVE_AUT", cuenDet.CVE_AUT));
                parameters.Add(new SqlParameter("@USUARIO", cuenDet.USUARIO));
                parameters.Add(new SqlParameter("@OPERACIONPL", cuenDet.OPERACIONPL));
                parameters.Add(new SqlParameter("@REF_SIST", cuenDet.REF_SIST));
                parameters.Add(new SqlParameter("@NO_PARTIDA", cuenDet.NO_PARTIDA));
                parameters.Add(new SqlParameter("@REFBANCO_ORIGEN", cuenDet.REFBANCO_ORIGEN == null ? (object)DBNull.Value : cuenDet.REFBANCO_ORIGEN));
                parameters.Add(new SqlParameter("@REFBANCO_DEST", cuenDet.REFBANCO_DEST == null ? (object)DBNull.Value : cuenDet.REFBANCO_DEST));
                parameters.Add(new SqlParameter("@NUMCTAPAGO_ORIGEN", cuenDet.NUMCTAPAGO_ORIGEN == null ? (object)DBNull.Value : cuenDet.NUMCTAPAGO_ORIGEN));
                parameters.Add(new SqlParameter("@NUMCTAPAGO_DESTINO", cuenDet.NUMCTAPAGO_DESTINO == null ? (object)DBNull.Value : cuenDet.NUMCTAPAGO_DESTINO));
                parameters.Add(new SqlParameter("@NUMCHEQUE", cuenDet.NUMCHEQUE == null ? (object)DBNull.Value : cuenDet.NUMCHEQUE));
                parameters.Add(new SqlParameter("@BENEFICIARIO", cuenDet.BENEFICIARIO == null ? (object)DBNull.Value : cuenDet.BENEFICIARIO));
                parameters.Add(new SqlParameter("@UUID", cuenDet.UUID == null ? (object)DBNull.Value : cuenDet.UUID));
                parameters.Add(new SqlParameter("@VERSION_SINC", cuenDet.VERSION_SINC == null ? (object)DBNull.Value : cuenDet.VERSION_SINC));
                parameters.Add(new SqlParameter("@ID_OPERACION", cuenDet.ID_OPERACION == null ? (object)DBNull.Value : cuenDet.ID_OPERACION));
                parameters.Add(new SqlParameter("@CVE_DOC_COMPPAGO", cuenDet.CVE_DOC_COMPPAGO == null ? (object)DBNull.Value : cuenDet.CVE_DOC_COMPPAGO));

                int rowAffected = connectionSql.nonQuery(query, parameters);
                // An insert that affects zero rows counts as failure, just like an exception does.
                save = rowAffected >= 1;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: {0}", error);
            }

            return save;
        }

        /// <summary>
        /// Returns true when at least one row was deleted; errors are written to the console and
        /// give false.
        /// </summary>
        public bool delete(CUEN_DET cuenDet)
        {
            bool delete = false;

            try
            {
                // Rows are matched on all three keys, so every row sharing that document,
                // reference and client is removed in one command and the method still returns
                // true.
                string query = string.Format("DELETE {0} WHERE DOCTO=@DOCTO AND REFER=@REFER AND CVE_CLIE=@CVE_CLIE", FormatTableDatabase.getTableSae("CUEN_DET"));

                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@DOCTO", cuenDet.DOCTO));
                parameters.Add(new SqlParameter("@REFER", cuenDet.REFER));
                parameters.Add(new SqlParameter("@CVE_CLIE", cuenDet.CVE_CLIE));

                int rowAffected = connectionSql.nonQuery(query, parameters);
                delete = rowAffected >= 1;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: {0}", error);
            }

            return delete;
        }

        /// <summary>
        /// Returns how many CUEN_DET rows share a reference and client; there is no try block here,
        /// so database errors propagate to the caller.
        /// </summary>
        public int countRegistros(string refer, string cveClie)
        {
            // Stays 0 if the reader callback never runs.
            int count = 0;
            string query = queryCount();

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@REFER", refer));
            parameters.Add(new SqlParameter("@CVE_CLIE", cveClie));


            connectionSql.query(query, (dataReader) =>
            {
                // The column key must match the COUNT alias in queryCount; 0 is the fallback value
                // passed to parseToInt.
                count = dataReader.parseToInt("COUNT", 0);
            }, parameters);

            return count;
        }

        /// <summary>
        /// Builds the INSERT text, where the 37 column names and the 37 placeholders pair up by
        /// position, so a new column needs a placeholder at the same position and a matching
        /// parameter in save.
        /// </summary>
        private string querySave()
        {
            string query = "";
            string table = FormatTableDatabase.getTableSae("CUEN_DET");

            query += string.Format("INSERT INTO {0}" +
                                "(CVE_CLIE,REFER,ID_MOV,NUM_CPTO,NUM_CARGO,CVE_OBS,NO_FACTURA,DOCTO,IMPORTE,FECHA_APLI,FECHA_VENC,AFEC_COI,STRCVEVEND,NUM_MONED,TCAMBIO,IMPMON_EXT,FECHAELAB,CTLPOL,CVE_FOLIO,TIPO_MOV,CVE_BITA,SIGNO,CVE_AUT,USUARIO,OPERACIONPL,REF_SIST,NO_PARTIDA,REFBANCO_ORIGEN,REFBANCO_DEST,NUMCTAPAGO_ORIGEN,NUMCTAPAGO_DESTINO,NUMCHEQUE,BENEFICIARIO,UUID,VERSION_SINC,ID_OPERACION,CVE_DOC_COMPPAGO) ", table);
            query += "VALUES(@CVE_CLIE,@REFER,@ID_MOV,@NUM_CPTO,@NUM_CARGO,@CVE_OBS,@NO_FACTURA,@DOCTO,@IMPORTE,@FECHA_APLI,@FECHA_VENC,@AFEC_COI,@STRCVEVEND,@NUM_MONED,@TCAMBIO,@IMPMON_EXT,@FECHAELAB,@CTLPOL,@CVE_FOLIO,@TIPO_MOV,@CVE_BITA,@SIGNO,@CVE_AUT,@USUARIO,@OPERACIONPL,@REF_SIST,@NO_PARTIDA,@REFBANCO_ORIGEN,@REFBANCO_DEST,@NUMCTAPAGO_ORIGEN,@NUMCTAPAGO_DESTINO,@NUMCHEQUE,@BENEFICIARIO,@UUID,@VERSION_SINC,@ID_OPERACION,@CVE_DOC_COMPPAGO)";

            return query;
        }

        /// <summary>
        /// Builds a single-value COUNT query aliased to COUNT so countRegistros can read the result
        /// by that name.
        /// </summary>
        private string queryCount()
        {
            string query = "";
            string table = FormatTableDatabase.getTableSae("CUEN_DET");

            query += string.Format("SELECT COUNT(*) AS COUNT FROM {0}" +
                                   " WHERE REFER=@REFER AND CVE_CLIE=@CVE_CLIE", table);

            return query;
        }

    }
}
