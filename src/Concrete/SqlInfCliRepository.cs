/*
 * Inserts one row of client information into the INFCLI table. save binds each of the seventeen
 * InfCli fields as a named parameter and reports success from the affected-row count. queryInsert
 * supplies the statement text and the table name from FormatTableDatabase.getTableSae. The
 * connection is either injected through the constructor or created there.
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
    public class SqlInfCliRepository : IInfCliRepository
    {
        /// <summary>
        /// Set once in the constructor. A null or omitted argument falls back to a new
        /// SqlConnectionDB, so tests can supply a substitute.
        /// </summary>
        private ISqlConnectionDB connectionSql;
        public SqlInfCliRepository(ISqlConnectionDB connectionSql = null)
        {
            if(connectionSql == null)
                connectionSql = new SqlConnectionDB();
            this.connectionSql = connectionSql;
        }
        /// <summary>
        /// Returns true only when more than zero rows were affected. Unlike Save in
        /// SqlDOCTOSIGCRepository, exceptions are not caught here and reach the caller.
        /// </summary>
        public bool save(InfCli info)
        {
            bool isSave = false;
            string query = queryInsert(info);
            List<IDataParameter> parametros = new List<IDataParameter>();
            // Every parameter name used in queryInsert must be bound here under the same name, or
            // the insert fails.
            parametros.Add(new SqlParameter("@CVE_INFO", info.CVE_INFO));
            parametros.Add(new SqlParameter("@NOMBRE", info.Nombre));
            parametros.Add(new SqlParameter("@CALLE", info.Calle));
            parametros.Add(new SqlParameter("@NUMINT", info.NumInt));
            parametros.Add(new SqlParameter("@NUMEXT", info.NumExt));
            parametros.Add(new SqlParameter("@CRUZAMIENTOS", info.Cruzamientos));
            parametros.Add(new SqlParameter("@CRUZAMIENTOS2", info.Cruzamientos2));
            parametros.Add(new SqlParameter("@COLONIA", info.Colonia));
            parametros.Add(new SqlParameter("@POB", info.Pob));
            parametros.Add(new SqlParameter("@CURP", info.Curp));
            parametros.Add(new SqlParameter("@CVE_ZONA", info.CveZona));
            parametros.Add(new SqlParameter("@REFERDIR", info.Referdir));
            parametros.Add(new SqlParameter("@CODIGO", info.Codigo));
            parametros.Add(new SqlParameter("@ESTADO", info.Estado));
            parametros.Add(new SqlParameter("@PAIS", info.Pais));
            parametros.Add(new SqlParameter("@MUNICIPIO", info.Municipio));
            parametros.Add(new SqlParameter("@RFC", info.Rfc));
            int affecterRows = connectionSql.nonQuery(query, parametros);
            isSave = affecterRows > 0;
            return isSave;
        }
        /// <summary>
        /// The column list and the VALUES list hold seventeen entries each, in the same order.
        /// </summary>
        private string queryInsert(InfCli info)
        {
            string tabla = FormatTableDatabase.getTableSae("INFCLI");
            string query = "";
            query += String.Format("INSERT INTO {0}(CVE_INFO, NOMBRE, CALLE, NUMINT, NUMEXT, CRUZAMIENTOS, CRUZAMIENTOS2, COLONIA, POB, CURP, CVE_ZONA, REFERDIR, CODIGO, ESTADO, PAIS, MUNICIPIO, RFC)", tabla);
            query += "VALUES(@CVE_INFO, @NOMBRE, @CALLE, @NUMINT, @NUMEXT, @CRUZAMIENTOS, @CRUZAMIENTOS2, @COLONIA, @POB, @CURP, @CVE_ZONA, @REFERDIR, @CODIGO, @ESTADO, @PAIS, @MUNICIPIO, @RFC)";
            return query;
        }
    }
}
