/*
 * Inserts one row into the ERP table that FormatTableDatabase resolves for "inve_cp". save maps
 * every InveCP property to a named SqlParameter and runs the statement from queryInsert through
 * the connection's nonQuery. Every column comes from the entity, including the date FEC_CP and the
 * insertado flag; there are no constant or server-generated values.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlInveCPRepository : IInveCPRepository
    {
        private ISqlConnectionDB connectionSql;
        /// <summary>
        /// A null or omitted connection is replaced by a new SqlConnectionDB, so connectionSql is
        /// never null once the object is constructed.
        /// </summary>
        public SqlInveCPRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) { connectionSql = new SqlConnectionDB(); }
            this.connectionSql = connectionSql;

        }
        /// <summary>
        /// True when at least one row was affected, false for zero. Any exception from nonQuery
        /// propagates because nothing here catches it.
        /// </summary>
        public bool save(InveCP inveCP)
        {
            bool validation = false;
            string query = queryInsert();
            int affectedRow = 0;
            // Names must stay in step with the VALUES placeholders in queryInsert, including the
            // non-ASCII @TAMAÑO.
            List<System.Data.IDataParameter> parameters = new List<System.Data.IDataParameter>();
            parameters.Add(new SqlParameter("@CLV_CP", inveCP.CLV_CP));
            // The caller supplies FEC_CP, so the stored date is whatever was set on the entity,
            // not the server's time.
            parameters.Add(new SqlParameter("@FEC_CP", inveCP.FEC_CP));
            parameters.Add(new SqlParameter("@loginname", inveCP.loginname));
            parameters.Add(new SqlParameter("@clv_Art", inveCP.clv_Art));
            parameters.Add(new SqlParameter("@descr", inveCP.descr));
            parameters.Add(new SqlParameter("@uni_emp", inveCP.uni_emp));
            parameters.Add(new SqlParameter("@prec_lista", inveCP.prec_lista));
            parameters.Add(new SqlParameter("@desc1", inveCP.desc1));
            parameters.Add(new SqlParameter("@desc2", inveCP.desc2));
            parameters.Add(new SqlParameter("@desc3", inveCP.desc3));
            parameters.Add(new SqlParameter("@desc4", inveCP.desc4));
            parameters.Add(new SqlParameter("@cneto_simp", inveCP.cneto_simp));
            parameters.Add(new SqlParameter("@iva", inveCP.iva));
            parameters.Add(new SqlParameter("@ieps", inveCP.ieps));
            parameters.Add(new SqlParameter("@cneto_cimp", inveCP.cneto_cimp));
            parameters.Add(new SqlParameter("@mgn_teo", inveCP.mgn_teo));
            parameters.Add(new SqlParameter("@mgn_real", inveCP.mgn_real));
            parameters.Add(new SqlParameter("@diferencia", inveCP.diferencia));
            parameters.Add(new SqlParameter("@precio1", inveCP.precio1));
            parameters.Add(new SqlParameter("@precio3", inveCP.precio3));
            parameters.Add(new SqlParameter("@nuevo_p1", inveCP.nuevo_p1));
            parameters.Add(new SqlParameter("@nuevo_p3", inveCP.nuevo_p3));
            parameters.Add(new SqlParameter("@proveedor1", inveCP.proveedor1));
            parameters.Add(new SqlParameter("@proveedor2", inveCP.proveedor2));
            parameters.Add(new SqlParameter("@lin_prod", inveCP.lin_prod));
            parameters.Add(new SqlParameter("@GENERICA", inveCP.GENERICA));
            parameters.Add(new SqlParameter("@ESPECIFICA", inveCP.ESPECIFICA));
            parameters.Add(new SqlParameter("@MARCA", inveCP.MARCA));
            parameters.Add(new SqlParameter("@TAMAÑO", inveCP.TAMAÑO));
            parameters.Add(new SqlParameter("@CATEGORIA", inveCP.CATEGORIA));
            // insertado is read from the entity here rather than fixed, so the stored flag is
            // whatever the caller set.
            parameters.Add(new SqlParameter("@insertado", inveCP.insertado));
            parameters.Add(new SqlParameter("@uni_med", inveCP.uni_med));
            parameters.Add(new SqlParameter("@uni_alt", inveCP.uni_alt));
            parameters.Add(new SqlParameter("@cveesqimp", inveCP.cveesqimp));
            parameters.Add(new SqlParameter("@CVE_PRODSERV", inveCP.CVE_PRODSERV));
            parameters.Add(new SqlParameter("@Comprador", inveCP.Comprador));
            parameters.Add(new SqlParameter("@JefeDepartamento", inveCP.JefeDepartamento));
            // Values reach the database only as parameters; the SQL text contains none of them.
            affectedRow = connectionSql.nonQuery(query, parameters);

            validation = affectedRow >= 1;
            return validation;
        }

        /// <summary>
        /// Joins the column list, with the table name formatted in, to the VALUES list. The two
        /// lists pair up by position, 37 entries each.
        /// </summary>
        private String queryInsert()
        {
            string query = "";
            string table = "";
            // The table name from FormatTableDatabase is the only value spliced directly into the
            // text.
            table = FormatTableDatabase.getTableErp("inve_cp");

            query += String.Format("INSERT INTO {0}(CLV_CP,FEC_CP,loginname,clv_Art,descr,uni_emp,prec_lista,desc1,desc2,desc3,desc4,cneto_simp,iva,ieps,cneto_cimp,mgn_teo,mgn_real,diferencia,precio1,precio3,nuevo_p1,nuevo_p3,proveedor1,proveedor2,lin_prod,GENERICA,ESPECIFICA,MARCA,TAMAÑO,CATEGORIA,insertado,uni_med,uni_alt,cveesqimp,CVE_PRODSERV,Comprador,JefeDepartamento)", table);
            // A new column needs a placeholder here at the same position as in the column list,
            // plus a matching parameter in save.
            query += "VALUES(@CLV_CP,@FEC_CP,@loginname,@clv_Art,@descr,@uni_emp,@prec_lista,@desc1,@desc2,@desc3,@desc4,@cneto_simp,@iva,@ieps,@cneto_cimp,@mgn_teo,@mgn_real,@diferencia,@precio1,@precio3,@nuevo_p1,@nuevo_p3,@proveedor1,@proveedor2,@lin_prod,@GENERICA,@ESPECIFICA,@MARCA,@TAMAÑO,@CATEGORIA,@insertado,@uni_med,@uni_alt,@cveesqimp,@CVE_PRODSERV,@Comprador,@JefeDepartamento)"; return query;
        }
    }
}
