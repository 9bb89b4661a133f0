/*
 * Inserts and deletes PAGA_M rows through an injected or default ISqlConnectionDB. Save maps a
 * PAGA_M object onto 26 named parameters for the INSERT built by querySave. The two delete methods
 * share queryDelete and differ only in the NUM_CPTO value they pass, 1 or 12. The implemented
 * methods catch exceptions, print them and return false. updateAsCancel, existCompra and
 * existDevolucionCompra throw on every call.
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
    public class SqlPAGA_MRepository : IPAGA_MRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null or omitted argument is replaced by a new SqlConnectionDB.
        /// </summary>
        public SqlPAGA_MRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }


        /// <summary>
        /// Returns true when the insert affected at least one row, false on zero rows or any
        /// exception.
        /// </summary>
        public bool Save(PAGA_M paga_m)
        {
            var result = false;
            try
            {
                var query = querySave();
                List<IDataParameter> sqlParameters = new List<IDataParameter>();
                sqlParameters.Add(new SqlParameter("@CVE_PROV", paga_m.CVE_PROV));
                sqlParameters.Add(new SqlParameter("@REFER", paga_m.REFER));
                sqlParameters.Add(new SqlParameter("@NUM_CARGO", paga_m.NUM_CARGO));
                sqlParameters.Add(new SqlParameter("@NUM_CPTO", paga_m.NUM_CPTO));
                // CVE_FOLIO and the other optional fields below become DBNull.Value when null,
                // because a SqlParameter holding plain null counts as not supplied and fails the
                // command.
                sqlParameters.Add(new SqlParameter("@CVE_FOLIO", paga_m.CVE_FOLIO ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@CVE_OBS", paga_m.CVE_OBS));
                sqlParameters.Add(new SqlParameter("@NO_FACTURA", paga_m.NO_FACTURA));
                sqlParameters.Add(new SqlParameter("@DOCTO", paga_m.DOCTO));
                // IMPORTE, and IMPMON_EXT below, both pass through MyHelpers.parseToFloatRound
                // with 2 as the second argument before binding.
                sqlParameters.Add(new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(paga_m.IMPORTE,2))); 
                // FECHA_APLI and FECHA_VENC are sent as text from ToShortDateString, which drops
                // the time of day and uses the current culture's short date pattern, so SQL Server
                // converts that string. FECHAELAB is bound as its own value.
                sqlParameters.Add(new SqlParameter("@FECHA_APLI", paga_m.FECHA_APLI.ToShortDateString()));
                sqlParameters.Add(new SqlParameter("@FECHA_VENC", paga_m.FECHA_VENC.ToShortDateString()));
                sqlParameters.Add(new SqlParameter("@AFEC_COI", paga_m.AFEC_COI));
                sqlParameters.Add(new SqlParameter("@NUM_MONED", paga_m.NUM_MONED));
                sqlParameters.Add(new SqlParameter("@TCAMBIO", paga_m.TCAMBIO));
                sqlParameters.Add(new SqlParameter("@IMPMON_EXT", MyHelpers.parseToFloatRound(paga_m.IMPMON_EXT,2))); 
                sqlParameters.Add(new SqlParameter("@FECHAELAB", paga_m.FECHAELAB));
                sqlParameters.Add(new SqlParameter("@CTLPOL", paga_m.CTLPOL ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@TIPO_MOV", paga_m.TIPO_MOV));
                sqlParameters.Add(new SqlParameter("@CVE_BITA", paga_m.CVE_BITA ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@SIGNO", paga_m.SIGNO));
                sqlParameters.Add(new SqlParameter("@CVE_AUT", paga_m.CVE_AUT ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@USUARIO", paga_m.USUARIO));
                sqlParameters.Add(new SqlParameter("@ENTREGADA", paga_m.ENTREGADA ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@FECHA_ENTREGA", paga_m.FECHA_ENTREGA ?? (object)DBNull.Value ));
                sqlParameters.Add(new SqlParameter("@REF_SIST", paga_m.REF_SIST ?? (object)DBNull.Value));
                sqlParameters.Add(new SqlParameter("@STATUS",paga_m.STATUS));
                var rowsAffect = connectionSql.nonQuery(query, sqlParameters);
                result = (rowsAffect >= 1);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return result;
        }


        /// <summary>
        /// Deletes every row with this DOCTO and NUM_CPTO 1. response starts true but is always
        /// overwritten: more than zero rows gives true, while zero rows or an exception gives
        /// false.
        /// </summary>
        public bool deleteFromCompra(string docto)
        {
            var response = true;
            try
            {
                var query = queryDelete();
                List<IDataParameter> sqlParameters = new List<IDataParameter>();
                sqlParameters.Add(new SqlParameter("@DOCTO", docto));
                sqlParameters.Add(new SqlParameter("@NUM_CPTO", 1));
                var rowsAffect = connectionSql.nonQuery(query, sqlParameters);
                response = (rowsAffect > 0);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex));
                response = false;
            }
            return response;
        }

        /// <summary>
        /// Same delete with NUM_CPTO 12, so it leaves untouched the rows that deleteFromCompra
        /// removes for the same DOCTO.
        /// </summary>
        public bool deleteFromDevolucionCompra(string docto)
        {
            var response = true;
            try
            {
                var query = queryDelete();
                List<IDataParameter> sqlParameters = new List<IDataParameter>();
                sqlParameters.Add(new SqlParameter("@DOCTO", docto));
                sqlParameters.Add(new SqlParameter("@NUM_CPTO", 12));
                var rowsAffect = connectionSql.nonQuery(query, sqlParameters);
                response = (rowsAffect > 0);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex));
                response = false;
            }
            return response;
        }



        /// <summary>
        /// Throws on every call, as do existCompra and existDevolucionCompra, so callers must not
        /// reach them through this implementation.
        /// </summary>
        public bool updateAsCancel(string refer)
        {
            throw new Exception("No Requerido para esta implementacion.SqlCachePAGA_MRepository");
        }

        public bool existCompra(String refer)
        {
            throw new Exception("No Requerido para esta implementacion.SqlCachePAGA_MRepository");
        }


        public bool existDevolucionCompra(String refer)
        {
            throw new Exception("No Requerido para esta implementacion.SqlCachePAGA_MRepository");
        }


        private String queryDelete()
        {
            var tableName = FormatTableDatabase.getTableSae("PAGA_M");
            // SQL Server accepts DELETE without FROM. The docto value is bound as a parameter, not
            // spliced into the text.
            var query =  String.Format("DELETE {0} WHERE DOCTO=@DOCTO AND NUM_CPTO=@NUM_CPTO",tableName);
            return query;
        }


        /// <summary>
        /// Lists the 26 columns and 26 placeholders in the same order. Placeholders bind by name to
        /// the parameters added in Save, so any column added here needs a matching parameter there.
        /// </summary>
        private String querySave()
        {
            var query = "";
            var tableName = FormatTableDatabase.getTableSae("PAGA_M");
            query += string.Format("INSERT INTO {0}(", tableName);
            query += "CVE_PROV,REFER,NUM_CARGO,NUM_CPTO,CVE_FOLIO,CVE_OBS,NO_FACTURA,DOCTO,IMPORTE,FECHA_APLI,FECHA_VENC,AFEC_COI,NUM_MONED,TCAMBIO,IMPMON_EXT,FECHAELAB,CTLPOL,TIPO_MOV,CVE_BITA,SIGNO,CVE_AUT,USUARIO,ENTREGADA,FECHA_ENTREGA,REF_SIST,STATUS)";
            query += "VALUES(";
            query += "@CVE_PROV,@REFER,@NUM_CARGO,@NUM_CPTO,@CVE_FOLIO,@CVE_OBS,@NO_FACTURA,@DOCTO,@IMPORTE,@FECHA_APLI,@FECHA_VENC,@AFEC_COI,@NUM_MONED,@TCAMBIO,@IMPMON_EXT,@FECHAELAB,@CTLPOL,@TIPO_MOV,@CVE_BITA,@SIGNO,@CVE_AUT,@USUARIO,@ENTREGADA,@FECHA_ENTREGA,@REF_SIST,@STATUS)";
            return query;
        }
    }
}
