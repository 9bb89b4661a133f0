/*
 * Links an article key to a supplier key in the SAE table PRVPROD. getBy reads the link stored for
 * one article. save replaces whatever links the article had with a single new row whose cost and
 * delivery time are zero. save runs on the connection held by the instance, while getBy opens its
 * own SqlConnectionDB.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlClaveProveedorProductoRepository : IClaveProveedorProductoRepository
    {
        ISqlConnectionDB connectionSql;

        /// <summary>
        /// When no connection is passed a new SqlConnectionDB is created; only save uses this
        /// field.
        /// </summary>
        public SqlClaveProveedorProductoRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        public ClaveProveedorProducto getBy(string clave)
        {
            string sql = getQuery();

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_ART", clave ?? string.Empty));

            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();
            // The object is created before the query runs, so getBy never returns null. With no
            // matching row its key properties stay unset, and with several rows the last one read
            // overwrites the earlier ones.
            ClaveProveedorProducto claveProveedorProducto = new ClaveProveedorProducto();
            sqlConnectionDB.query(sql, (dataReader)=>{
                claveProveedorProducto.ClaveArticulo = MyHelpers.parseToString(dataReader, "CVE_ART");
                claveProveedorProducto.ClaveProveedor = MyHelpers.parseToString(dataReader, "CVE_PROV");
            }, parameters);

            return claveProveedorProducto;
        }

        public bool save(ClaveProveedorProducto clave)
        {
            bool save = false;
            string sql = getQueryInsert();

            List<IDataParameter> parameters = new List<IDataParameter>();
            // Null keys are sent as empty strings rather than NULL.
            parameters.Add(new SqlParameter("@CVE_ART", (object)clave.ClaveArticulo ?? string.Empty));
            parameters.Add(new SqlParameter("@CVE_PROV", (object)clave.ClaveProveedor ?? string.Empty));

            int result = connectionSql.nonQuery(sql, parameters);

            // Success means nonQuery returned a positive count for the whole DELETE-plus-INSERT
            // command.
            save = result > 0;

            return save;
        }

        private string getQuery()
        {
            string prvprod = FormatTableDatabase.getTableSae("PRVPROD");
            string sql = string.Format("SELECT * FROM {0} WHERE CVE_ART=@CVE_ART", prvprod);

            return sql;
        }

        private string getQueryInsert()
        {
            string prvprod = FormatTableDatabase.getTableSae("PRVPROD");
            // The DELETE runs before the INSERT in the same command text, so saving an article
            // removes any earlier PRVPROD rows it had. The trailing space keeps the two statements
            // separate.
            string sql = string.Format("DELETE FROM {0} WHERE CVE_ART=@CVE_ART ", prvprod);
            // COSTO and T_ENTREGA are always written as 0; only the article and supplier keys come
            // from the caller.
            sql += string.Format("INSERT INTO {0}(CVE_ART,CVE_PROV,COSTO, T_ENTREGA) VALUES(@CVE_ART, @CVE_PROV,0,0)", prvprod);
            return sql;
        }
    }
}
