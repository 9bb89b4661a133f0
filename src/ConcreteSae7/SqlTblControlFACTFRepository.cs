/*
 * Reads and writes six ULT_CVE counters of the SAE TBLCONTROL table, one for each ID_TABLA code,
 * held in a TblControlFACTF object. getTblControl gets all six in one row from a SELECT of scalar
 * subqueries, and update writes them back as six UPDATE statements in a single batch. Codes 44, 55
 * and 32 are the same rows that SqlTblControlCOMPCRepository reads and writes, so the two classes
 * share those three counters.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Data;

namespace Model.ConcreteSae7
{
    public class SqlTblControlFACTFRepository : ITblControlFACTFRepository
    {
        private ISqlConnectionDB connectionSql = null;

        /// <summary>
        /// A null argument falls back to a new SqlConnectionDB, so the field is never null, and
        /// every query of this instance goes through the connection chosen here.
        /// </summary>
        public SqlTblControlFACTFRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
                connectionSql = new SqlConnectionDB();

            this.connectionSql = connectionSql;
        }

        public TblControlFACTF getTblControl()
        {
            TblControlFACTF tblControl = new TblControlFACTF();
            string sql = getQuerySql();

            // The subquery SELECT has no FROM and returns one row, so this delegate runs once; if
            // no row arrives, the object is returned just as it was constructed.
            this.connectionSql.query(sql, delegate(IDataReader dataReader)
            {
                // Each alias string must exactly match the one given in getQuerySql, because a
                // mismatch would ask the reader for a column the query never produces.
                tblControl.UltimaClaveObservacion = MyHelpers.parseToInt(dataReader, "UltimaClaveObservacion", 0);
                tblControl.UltimoDatoMostrador = MyHelpers.parseToInt(dataReader, "UltimoDatoMostrador", 0);
                tblControl.UltimaClaveBita = MyHelpers.parseToInt(dataReader, "UltimaClaveBita", 0);
                tblControl.UltimoMovimientoKardex = MyHelpers.parseToInt(dataReader, "UltimoMovimientoKardex", 0);
                tblControl.UltimoFolioObservacionKardex = MyHelpers.parseToInt(dataReader, "UltimoFolioObservacionKardex", 0);
                tblControl.UltimoFolioKardex = MyHelpers.parseToInt(dataReader, "UltimoFolioKardex", 0);

            }, null);

            return tblControl;
        }

        public bool update(TblControlFACTF tblControl)
        {
            bool isUpdate = false;
            string sql = queryUpdate(tblControl);
            int rowsAffected = this.connectionSql.nonQuery(sql, null);
            // The six statements are sent as one string; the result is true as soon as the
            // reported affected count is above zero, so it does not confirm that all six rows were
            // written.
            isUpdate = rowsAffected > 0 ? true : false;
            return isUpdate;
        }

        private string getQuerySql()
        {
            string tableTblControl = FormatTableDatabase.getTableSae("TBLCONTROL");
            string query = "SELECT ";
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '56') as UltimaClaveObservacion,", tableTblControl);
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '58') as UltimoDatoMostrador,", tableTblControl);
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '62') as UltimaClaveBita,", tableTblControl);
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '44') as UltimoMovimientoKardex,", tableTblControl);
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '55') as UltimoFolioObservacionKardex,", tableTblControl);
            // The last subquery has no trailing comma, so a new counter added after it needs a
            // comma put here and a matching UPDATE in queryUpdate.
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '32') as UltimoFolioKardex", tableTblControl);
            return query;
        }

        private string queryUpdate(TblControlFACTF tblControl)
        {
            string tableTblControl = FormatTableDatabase.getTableSae("TBLCONTROL");
            string sql = "";
            // Values are written as quoted strings and each statement ends with a semicolon; for
            // example, UltimaClaveObservacion 15 gives SET ULT_CVE='15' WHERE ID_TABLA='56'.
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='56';", tableTblControl, tblControl.UltimaClaveObservacion);
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='58';", tableTblControl, tblControl.UltimoDatoMostrador);
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='62';", tableTblControl, tblControl.UltimaClaveBita);
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='44';", tableTblControl, tblControl.UltimoMovimientoKardex);
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='55';", tableTblControl, tblControl.UltimoFolioObservacionKardex);
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='32';", tableTblControl, tblControl.UltimoFolioKardex);
            return sql;
        }
    }
}
