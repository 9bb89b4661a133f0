/*
 * Writes PAGA_M rows to the table named by FormatTableDatabase.getLinkedTableSae, using an
 * injected or default ISqlConnectionDB. Save inserts one row built from a PAGA_M object. The two
 * delete methods share one DELETE query and remove the rows for a REFER under a fixed NUM_CPTO
 * constant. Each write returns a bool and writes exceptions to the console rather than rethrowing
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;
using Model.Entities;
using Model.Abstract;
using Model.Shared;
using Model.Helpers;
using Model.Concrete;

namespace Model.ConcreteSae7
{

    public class SqlRemotePAGA_MRepository : IPAGA_MRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlRemotePAGA_MRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) { connectionSql = new SqlConnectionDB(); }
            this.connectionSql = connectionSql;
        }


        /// <summary>
        /// Inserts one row. Returns true when at least one row was affected, and false when the
        /// insert failed and the error was written to the console.
        /// </summary>
        public bool Save(PAGA_M paga_m)
        {
            bool todoOk = false;
            try
            {


                string q = querySave();

                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_PROV", paga_m.CVE_PROV));
                parameters.Add(new SqlParameter("@REFER", paga_m.REFER));
                parameters.Add(new SqlParameter("@NUM_CARGO", paga_m.NUM_CARGO));
                parameters.Add(new SqlParameter("@NUM_CPTO", paga_m.NUM_CPTO));
                // DBNull.Value is sent for null optional fields, because a parameter whose Value
                // is null counts as not supplied and the INSERT would fail.
                parameters.Add(new SqlParameter("@CVE_FOLIO", paga_m.CVE_FOLIO ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@CVE_OBS", paga_m.CVE_OBS));
                parameters.Add(new SqlParameter("@NO_FACTURA", paga_m.NO_FACTURA));
                parameters.Add(new SqlParameter("@DOCTO", paga_m.DOCTO));
                parameters.Add(new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(paga_m.IMPORTE, 2)));
                // FECHA_APLI and FECHA_VENC are sent as text in the current culture's short date
                // format with the time dropped, and the server converts them; FECHAELAB is bound
                // as the value itself.
                parameters.Add(new SqlParameter("@FECHA_APLI", paga_m.FECHA_APLI.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_VENC", paga_m.FECHA_VENC.ToShortDateString()));
                parameters.Add(new SqlParameter("@AFEC_COI", paga_m.AFEC_COI));
                parameters.Add(new SqlParameter("@NUM_MONED", paga_m.NUM_MONED));
                parameters.Add(new SqlParameter("@TCAMBIO", paga_m.TCAMBIO));
                parameters.Add(new SqlParameter("@IMPMON_EXT", MyHelpers.parseToFloatRound(paga_m.IMPMON_EXT, 2)));
                parameters.Add(new SqlParameter("@FECHAELAB", paga_m.FECHAELAB));
                parameters.Add(new SqlParameter("@CTLPOL", paga_m.CTLPOL ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@TIPO_MOV", paga_m.TIPO_MOV));
                parameters.Add(new SqlParameter("@CVE_BITA", paga_m.CVE_BITA ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@SIGNO", paga_m.SIGNO));
                parameters.Add(new SqlParameter("@CVE_AUT", paga_m.CVE_AUT ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@USUARIO", paga_m.USUARIO));
                parameters.Add(new SqlParameter("@ENTREGADA", paga_m.ENTREGADA ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@FECHA_ENTREGA", paga_m.FECHA_ENTREGA ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@REF_SIST", paga_m.REF_SIST ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@STATUS", paga_m.STATUS));

                int n = connectionSql.nonQuery(q, parameters);
                todoOk = n >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return todoOk;
        }

        /// <summary>
        /// Deletes the rows for refer whose NUM_CPTO equals PAGA_M.NUM_CPTO_COMPRA. Returns false
        /// both when no row was deleted and when an exception occurred, so zero matches looks the
        /// same as an error.
        /// </summary>
        public bool deleteFromCompra(string refer)
        {
            // The starting true is always replaced, either by the row-count test or in the catch.
            bool todoOk = true;
            try
            {
                string q = queryDelete();

                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@REFER", refer));
                parameters.Add(new SqlParameter("@NUM_CPTO", PAGA_M.NUM_CPTO_COMPRA));

                int n = connectionSql.nonQuery(q, parameters);
                todoOk = n > 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex));
                todoOk = false;
            }

            return todoOk;
        }

        /// <summary>
        /// Works like deleteFromCompra but uses PAGA_M.NUM_CPTO_DEVOLUCION_COMPRA, so rows of the
        /// other concept for the same refer are left in place.
        /// </summary>
        public bool deleteFromDevolucionCompra(string refer)
        {
            bool todoOk = true;
            try
            {
                string q = queryDelete();

                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@REFER", refer));
                parameters.Add(new SqlParameter("@NUM_CPTO", PAGA_M.NUM_CPTO_DEVOLUCION_COMPRA));

                int n = connectionSql.nonQuery(q, parameters);
                todoOk = n > 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex));
                todoOk = false;
            }

            return todoOk;
        }

        public bool existCompra(string refer)
        {
            throw new Exception("No implementado para este repositorio. SqlRemotePaga_MRepository");
        }

        public bool existDevolucionCompra(string refer)
        {
            throw new Exception("No implementado para este repositorio. SqlRemotePaga_MRepository");
        }

        public bool updateAsCancel(string refer)
        {
            throw new Exception("No implementado para este repositorio. SqlRemotePaga_MRepository");
        }

        /// <summary>
        /// T-SQL accepts DELETE without FROM. Matching on both REFER and NUM_CPTO keeps each of the
        /// two delete methods from removing the other's rows.
        /// </summary>
        private string queryDelete()
        {
            string tableLinkMss = FormatTableDatabase.getLinkedTableSae("PAGA_M");
            string q = string.Format("DELETE {0} WHERE REFER=@REFER AND NUM_CPTO=@NUM_CPTO", tableLinkMss);
            return q;
        }

        /// <summary>
        /// The column list and the VALUES list are in the same order and must match the parameter
        /// names added in Save.
        /// </summary>
        private string querySave()
        {
            string q = "";
            string tableLinkMss = FormatTableDatabase.getLinkedTableSae("PAGA_M");

            q += string.Format("INSERT INTO {0}(", tableLinkMss);
            q += "CVE_PROV,REFER,NUM_CARGO,NUM_CPTO,CVE_FOLIO,CVE_OBS,NO_FACTURA,DOCTO,IMPORTE,FECHA_APLI,FECHA_VENC,AFEC_COI,NUM_MONED,TCAMBIO,IMPMON_EXT,FECHAELAB,CTLPOL,TIPO_MOV,CVE_BITA,SIGNO,CVE_AUT,USUARIO,ENTREGADA,FECHA_ENTREGA,REF_SIST,STATUS)";
            q += "VALUES(";
            q += "@CVE_PROV,@REFER,@NUM_CARGO,@NUM_CPTO,@CVE_FOLIO,@CVE_OBS,@NO_FACTURA,@DOCTO,@IMPORTE,@FECHA_APLI,@FECHA_VENC,@AFEC_COI,@NUM_MONED,@TCAMBIO,@IMPMON_EXT,@FECHAELAB,@CTLPOL,@TIPO_MOV,@CVE_BITA,@SIGNO,@CVE_AUT,@USUARIO,@ENTREGADA,@FECHA_ENTREGA,@REF_SIST,@STATUS)";

            return q;
        }
    }
}
