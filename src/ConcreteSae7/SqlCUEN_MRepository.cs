/*
 * Inserts and deletes rows of the CUEN_M table through an ISqlConnectionDB, with the table name
 * from FormatTableDatabase.getTableSae. save binds the entity's fields to the INSERT text from
 * querySave and converts amounts and dates as it goes. delete removes the rows of one document for
 * one client using queryDelete. Both methods catch any exception, print it to the console and
 * return false, and they report success only when the command affects at least one row.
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
    public class SqlCUEN_MRepository : ICUEN_MRepository
    {

        /// <summary>
        /// Chosen once at construction and used by both save and delete.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null or omitted connection is replaced by a new SqlConnectionDB.
        /// </summary>
        public SqlCUEN_MRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Matches on DOCTO and CVE_CLIE only, so all rows of that document for that client are
        /// removed whatever their REFER; the result is true when at least one row went.
        /// </summary>
        public bool delete(CUEN_M cuenM)
        {
            bool delete = false;

            try
            {
                string query = queryDelete();

                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@DOCTO", cuenM.DOCTO));
                parameters.Add(new SqlParameter("@CVE_CLIE", cuenM.CVE_CLIE));

                int rowAffected = connectionSql.nonQuery(query, parameters);
                delete = rowAffected >= 1;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: {0}", error);
            }

            return delete;
        }

        public bool save(CUEN_M cuenM)
        {
            bool save = false;

            try
            {
                string query = querySave();

                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_CLIE", cuenM.CVE_CLIE));
                parameters.Add(new SqlParameter("@REFER", cuenM.REFER));
                parameters.Add(new SqlParameter("@NUM_CPTO", cuenM.NUM_CPTO));
                parameters.Add(new SqlParameter("@NUM_CARGO", cuenM.NUM_CARGO));
                parameters.Add(new SqlParameter("@CVE_OBS", cuenM.CVE_OBS));
                parameters.Add(new SqlParameter("@NO_FACTURA", cuenM.NO_FACTURA));
                parameters.Add(new SqlParameter("@DOCTO", cuenM.DOCTO));
                // Amounts go through parseToFloatRound(2) before binding, while TCAMBIO is sent as
                // it is.
                parameters.Add(new SqlParameter("@IMPORTE", cuenM.IMPORTE.parseToFloatRound(2)));
                // These dates are sent as short date text in the current culture rather than as
                // DateTime values, so SQL Server converts the string; FECHAELAB, by contrast, is
                // bound directly.
                parameters.Add(new SqlParameter("@FECHA_APLI", cuenM.FECHA_APLI.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_VENC", cuenM.FECHA_VENC.ToShortDateString()));
                parameters.Add(new SqlParameter("@AFEC_COI", cuenM.AFEC_COI));
                parameters.Add(new SqlParameter("@STRCVEVEND", cuenM.STRCVEVEND));
                parameters.Add(new SqlParameter("@NUM_MONED", cuenM.NUM_MONED));
                parameters.Add(new SqlParameter("@TCAMBIO", cuenM.TCAMBIO));
                parameters.Add(new SqlParameter("@IMPMON_EXT", cuenM.IMPMON_EXT.parseToFloatRound(2)));
                parameters.Add(new SqlParameter("@FECHAELAB", cuenM.FECHAELAB));
                // Nullable fields become DBNull.Value, because a parameter whose Value is null is
                // not sent at all and the INSERT would then fail for a missing parameter.
                parameters.Add(new SqlParameter("@CTLPOL", cuenM.CTLPOL == null ? (object)DBNull.Value : cuenM.CTLPOL));
                parameters.Add(new SqlParameter("@CVE_FOLIO", cuenM.CVE_FOLIO == null ? (object)DBNull.Value : cuenM.CVE_FOLIO));
                parameters.Add(new SqlParameter("@TIPO_MOV", cuenM.TIPO_MOV));
                parameters.Add(new SqlParameter("@CVE_BITA", cuenM.CVE_BITA == null ? (object)DBNull.Value : cuenM.CVE_BITA));
                parameters.Add(new SqlParameter("@SIGNO", cuenM.SIGNO));
                parameters.Add(new SqlParameter("@CVE_AUT", cuenM.CVE_AUT == null ? (object)DBNull.Value : cuenM.CVE_AUT));
                parameters.Add(new SqlParameter("@USUARIO", cuenM.USUARIO));
                parameters.Add(new SqlParameter("@ENTREGADA", cuenM.ENTREGADA));
                parameters.Add(new SqlParameter("@FECHA_ENTREGA", cuenM.FECHA_ENTREGA.ToShortDateString()));
                parameters.Add(new SqlParameter("@STATUS", cuenM.STATUS));
                parameters.Add(new SqlParameter("@REF_SIST", cuenM.REF_SIST == null ? (object)DBNull.Value : cuenM.REF_SIST));
                parameters.Add(new SqlParameter("@UUID", cuenM.UUID == null ? (object)DBNull.Value : cuenM.UUID));
                parameters.Add(new SqlParameter("@VERSION_SINC", cuenM.VERSION_SINC == null ? (object)DBNull.Value : cuenM.VERSION_SINC));

                int rowAffected = connectionSql.nonQuery(query, parameters);

                save = rowAffected >= 1;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: {0}", error);
            }

            return save;
        }

        /// <summary>
        /// The 29 columns and 29 placeholders pair by position, and save must supply a parameter
        /// for each placeholder.
        /// </summary>
        private string querySave()
        {
            string query = "";
            string table = FormatTableDatabase.getTableSae("CUEN_M");

            query += string.Format("INSERT INTO {0}" +
                                   "(CVE_CLIE,REFER,NUM_CPTO,NUM_CARGO,CVE_OBS,NO_FACTURA,DOCTO,IMPORTE,FECHA_APLI,FECHA_VENC,AFEC_COI,STRCVEVEND,NUM_MONED,TCAMBIO,IMPMON_EXT,FECHAELAB,CTLPOL,CVE_FOLIO,TIPO_MOV,CVE_BITA,SIGNO,CVE_AUT,USUARIO,ENTREGADA,FECHA_ENTREGA,STATUS,REF_SIST,UUID,VERSION_SINC) ", table);
            query += "VALUES(@CVE_CLIE,@REFER,@NUM_CPTO,@NUM_CARGO,@CVE_OBS,@NO_FACTURA,@DOCTO,@IMPORTE,@FECHA_APLI,@FECHA_VENC,@AFEC_COI,@STRCVEVEND,@NUM_MONED,@TCAMBIO,@IMPMON_EXT,@FECHAELAB,@CTLPOL,@CVE_FOLIO,@TIPO_MOV,@CVE_BITA,@SIGNO,@CVE_AUT,@USUARIO,@ENTREGADA,@FECHA_ENTREGA,@STATUS,@REF_SIST,@UUID,@VERSION_SINC)";

            return query;
        }

        /// <summary>
        /// Deletes by document and client; T-SQL accepts DELETE without FROM.
        /// </summary>
        private string queryDelete()
        {
            string query = "";
            string table = FormatTableDatabase.getTableSae("CUEN_M");

            query += string.Format("DELETE {0} WHERE DOCTO=@DOCTO AND CVE_CLIE=@CVE_CLIE", table);

            return query;
        }

    }
}
