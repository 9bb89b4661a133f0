/*
 * Writes and queries PAGA_M movement rows in a cache table whose name comes from
 * FormatTableDatabase.getTableErp("CachePAGA_M"), using the ISqlConnectionDB given to the
 * constructor. Each data method gets its SQL text from a private query builder, binds its values
 * as SqlParameters, and runs it with nonQuery or query. Each data method catches any exception,
 * writes it to the console and returns false instead of throwing. Purchases and purchase returns
 * share the table and are told apart only by NUM_CPTO, which is filled from PAGA_M.NUM_CPTO_COMPRA
 * or PAGA_M.NUM_CPTO_DEVOLUCION_COMPRA.
 */
using System;
using System.Collections.Generic;
using Model.Entities;
using Model.Abstract;
using Model.Shared;
using System.Data;
using System.Data.SqlClient;
using Model.Helpers;
using Model.Concrete;

namespace Model.ConcreteSae7
{
    public class SqlCachePAGA_MRepository : IPAGA_MRepository
    {
        /// <summary>
        /// Shared by every method below and set only in the constructor, so it is not null after
        /// construction.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// Passing a connection lets callers supply their own ISqlConnectionDB; with none, a new
        /// SqlConnectionDB is created.
        /// </summary>
        public SqlCachePAGA_MRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Inserts one row built from paga_m and returns true only when nonQuery reports at least
        /// one affected row; a null paga_m or any database error gives false.
        /// </summary>
        public Boolean Save(PAGA_M paga_m)
        {
            Boolean resultado = false;

            try
            {
                string sqlExe = querySave(paga_m);

                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_PROV", paga_m.CVE_PROV));
                parameters.Add(new SqlParameter("@REFER", paga_m.REFER));
                parameters.Add(new SqlParameter("@NUM_CARGO", paga_m.NUM_CARGO));
                parameters.Add(new SqlParameter("@NUM_CPTO", paga_m.NUM_CPTO));
                // Null reference values and empty nullables are bound as DBNull.Value so the
                // column receives SQL NULL rather than an unset parameter.
                parameters.Add(new SqlParameter("@CVE_FOLIO", paga_m.CVE_FOLIO == null ? (object)DBNull.Value: paga_m.CVE_FOLIO));
                parameters.Add(new SqlParameter("@CVE_OBS", paga_m.CVE_OBS));
                parameters.Add(new SqlParameter("@NO_FACTURA", paga_m.NO_FACTURA));
                parameters.Add(new SqlParameter("@DOCTO", paga_m.DOCTO));
                // IMPORTE and IMPMON_EXT are rounded to two decimals by
                // MyHelpers.parseToFloatRound before binding.
                parameters.Add(new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(paga_m.IMPORTE, 2)));
                // Both dates are sent as the current culture's short date text, which drops the
                // time part; FECHAELAB below is bound as its own value.
                parameters.Add(new SqlParameter("@FECHA_APLI", paga_m.FECHA_APLI.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_VENC", paga_m.FECHA_VENC.ToShortDateString()));
                parameters.Add(new SqlParameter("@AFEC_COI", paga_m.AFEC_COI));
                parameters.Add(new SqlParameter("@NUM_MONED", paga_m.NUM_MONED));
                parameters.Add(new SqlParameter("@TCAMBIO", paga_m.TCAMBIO));
                parameters.Add(new SqlParameter("@IMPMON_EXT", MyHelpers.parseToFloatRound(paga_m.IMPMON_EXT, 2)));
                parameters.Add(new SqlParameter("@FECHAELAB", paga_m.FECHAELAB));
                parameters.Add(new SqlParameter("@CTLPOL", paga_m.CTLPOL.HasValue ? (object) paga_m.CTLPOL.Value: DBNull.Value));
                parameters.Add(new SqlParameter("@TIPO_MOV", paga_m.TIPO_MOV));
                parameters.Add(new SqlParameter("@CVE_BITA", paga_m.CVE_BITA.HasValue? (object)paga_m.CVE_BITA.Value : DBNull.Value));
                parameters.Add(new SqlParameter("@SIGNO", paga_m.SIGNO));
                parameters.Add(new SqlParameter("@CVE_AUT", paga_m.CVE_AUT.HasValue? (object) paga_m.CVE_AUT.Value:DBNull.Value));
                parameters.Add(new SqlParameter("@USUARIO", paga_m.USUARIO));
                parameters.Add(new SqlParameter("@ENTREGADA", paga_m.ENTREGADA == null? (object) DBNull.Value:paga_m.ENTREGADA));
                parameters.Add(new SqlParameter("@FECHA_ENTREGA", paga_m.FECHA_ENTREGA.HasValue?paga_m.FECHA_ENTREGA.Value: (object) DBNull.Value));
                parameters.Add(new SqlParameter("@REF_SIST", paga_m.REF_SIST == null ? (object)DBNull.Value: paga_m.REF_SIST));
                parameters.Add(new SqlParameter("@STATUS", paga_m.STATUS));

                // The returned count of affected rows is the only success signal.
                int existe = this.connectionSql.nonQuery(sqlExe, parameters);
                resultado = existe >= 1;
            }
            catch (Exception err)
            {
                Console.WriteLine("Error: {0}", err);
            }

            return resultado;

        }

        /// <summary>
        /// Sets Cancelado=1 on every row whose reference matches, whatever its NUM_CPTO, so one
        /// call can cancel several rows; true if any row changed.
        /// </summary>
        public Boolean updateAsCancel(string refer)
        {
            Boolean response = false;

            try
            {
                string query = queryUpdate();
                List<IDataParameter> parameters = new List<IDataParameter>();
                // Trimming the argument pairs with LTRIM(REFER) in the query, so a stored "  123"
                // matches an argument of "123 ". A null refer throws here and the catch returns
                // false.
                parameters.Add(new SqlParameter("@REFER", refer.Trim()));
                int rowAffected= this.connectionSql.nonQuery(query, parameters);
                response = rowAffected >= 1;
            }
            
            catch (Exception err)
            {
                response = false;
                Console.WriteLine("Error: " + err);
                
            }

            return response;
        }

        /// <summary>
        /// Deletes every purchase row for the document; the initial true is overwritten on both the
        /// success and the error path.
        /// </summary>
        public Boolean deleteFromCompra(string docto)
        {
            Boolean response = true;
            try
            {
                string query = queryDelete();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@DOCTO", docto));
                // The concept constant keeps this delete from touching return rows that share the
                // same DOCTO.
                parameters.Add(new SqlParameter("@NUM_CPTO", PAGA_M.NUM_CPTO_COMPRA));
                int rowAffected = this.connectionSql.nonQuery(query,parameters);
                response = rowAffected > 0;

            }

            catch (Exception err)
            {
                Console.WriteLine(string.Format("Error: {0}", err));
                response = false;
            }

            return response;
        }


        /// <summary>
        /// Same delete as deleteFromCompra but limited to purchase-return rows through the return
        /// concept constant.
        /// </summary>
        public Boolean deleteFromDevolucionCompra(string docto)
        {
            Boolean response = true;
            try
            {
                string query = queryDelete();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@DOCTO", docto));
                parameters.Add(new SqlParameter("@NUM_CPTO", PAGA_M.NUM_CPTO_DEVOLUCION_COMPRA));
                int rowAffected = this.connectionSql.nonQuery(query, parameters);
                response = rowAffected > 0;

            }
            catch (Exception err)
            {
                Console.WriteLine(string.Format("Error: {0}", err));
                response = false;
            }

            return response;
        }

        /// <summary>
        /// Reports whether any purchase row carries the reference, by counting matching rows with
        /// queryExist.
        /// </summary>
        public Boolean existCompra(string refer)
        {
            Boolean exist = true;

            try
            {
                string sqlExe = queryExist();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@REFER", refer.Trim()));
                parameters.Add(new SqlParameter("@NUM_CPTO", PAGA_M.NUM_CPTO_COMPRA));
                this.connectionSql.query(sqlExe, (dataReader) =>
                {
                    // The column name must match the Count alias in queryExist; 0 is passed as the
                    // fallback value.
                    int count = dataReader.parseToInt("Count",0);
                    exist = count > 0;
                },parameters);

            }
            catch (Exception err)
            {
                Console.WriteLine(string.Format("Error: {0}", err));
                exist = false;
            }

            return exist;
        }

        /// <summary>
        /// Same count as existCompra, limited to purchase-return rows.
        /// </summary>
        public Boolean existDevolucionCompra(string refer)
        {
            Boolean exist = true;

            try
            {
                string sqlExe = queryExist();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@REFER", refer.Trim()));
                parameters.Add(new SqlParameter("@NUM_CPTO", PAGA_M.NUM_CPTO_DEVOLUCION_COMPRA));
                this.connectionSql.query(sqlExe, (dataReader) =>
                {
                    int count = dataReader.parseToInt("Count", 0);
                    exist = count > 0;
                }, parameters);

            }
            catch (Exception err)
            {
                Console.WriteLine(string.Format("Error: {0}", err));
                exist = false;
            }

            return exist;
        }

        /// <summary>
        /// COUNT(*) yields a single row, so the exist methods' callback sets their result from it.
        /// </summary>
        private string queryExist()
        {
            string tablePAGA_M = FormatTableDatabase.getTableErp("CachePAGA_M");
            string query = string.Format("SELECT COUNT(*) AS Count FROM {0} WHERE LTRIM(REFER)=@REFER AND NUM_CPTO=@NUM_CPTO", tablePAGA_M);
            return query;
        }

        /// <summary>
        /// No NUM_CPTO filter is applied, which is why updateAsCancel affects both purchases and
        /// returns.
        /// </summary>
        private string queryUpdate()
        {
            string response = "";
            string tablePAGA_M = FormatTableDatabase.getTableErp("CachePAGA_M");
            response += string.Format("UPDATE {0} SET Cancelado=1 WHERE LTRIM(REFER)=@REFER", tablePAGA_M);

            return response;
        }

        private string querySave(PAGA_M paga_m)
        {
            string response = "";
            string tablePAGA_M = FormatTableDatabase.getTableErp("CachePAGA_M");
            
            response += string.Format("INSERT INTO {0}(", tablePAGA_M);
            response += "CVE_PROV,REFER,NUM_CARGO,NUM_CPTO,CVE_FOLIO,CVE_OBS,NO_FACTURA,DOCTO,IMPORTE,FECHA_APLI,FECHA_VENC,AFEC_COI,NUM_MONED,TCAMBIO,IMPMON_EXT,FECHAELAB,CTLPOL,TIPO_MOV,CVE_BITA,SIGNO,CVE_AUT,USUARIO,ENTREGADA,FECHA_ENTREGA,REF_SIST,STATUS,Replicado,Cancelado)";
            response += "VALUES(";
            // Replicado is written straight into the SQL text through string.Format rather than
            // bound, and Cancelado is fixed at 0 so new rows start uncancelled.
            response += string.Format("@CVE_PROV,@REFER,@NUM_CARGO,@NUM_CPTO,@CVE_FOLIO,@CVE_OBS,@NO_FACTURA,@DOCTO,@IMPORTE,@FECHA_APLI,@FECHA_VENC,@AFEC_COI,@NUM_MONED,@TCAMBIO,@IMPMON_EXT,@FECHAELAB,@CTLPOL,@TIPO_MOV,@CVE_BITA,@SIGNO,@CVE_AUT,@USUARIO,@ENTREGADA,@FECHA_ENTREGA,@REF_SIST,@STATUS,{0},0)", paga_m.Replicado);

            return response;
        }

        /// <summary>
        /// DOCTO is compared exactly, with no trimming on either side, unlike the REFER lookups.
        /// </summary>
        private string queryDelete()
        {
            string tablePAGA_M = FormatTableDatabase.getTableErp("CachePAGA_M");
            string query = string.Format("DELETE {0} WHERE DOCTO=@DOCTO AND NUM_CPTO=@NUM_CPTO", tablePAGA_M);
            return query;
        }
    }
}
