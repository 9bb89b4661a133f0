/*
 * Reads and writes four ULT_CVE counters of the SAE TBLCONTROL table, each stored in the row
 * picked by an ID_TABLA code, through one TblControlCOMPC object. getTblControl sends a single
 * SELECT made of four scalar subqueries, so one result row fills every property. update turns the
 * same object back into four UPDATE statements that run as one batch. The ID_TABLA codes and the
 * column aliases must stay matched between getQuerySql, the reader delegate and queryUpdate.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Data;

namespace Model.ConcreteSae7
{
    public class SqlTblControlCOMPCRepository : ITblControlCOMPCRepository
    {
        private ISqlConnectionDB connectionSql = null;

        /// <summary>
        /// A null argument falls back to a new SqlConnectionDB, so the field is never null; passing
        /// a connection decides which one runs both the read and the update.
        /// </summary>
        public SqlTblControlCOMPCRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
                connectionSql = new SqlConnectionDB();

            this.connectionSql = connectionSql;
        }

        public TblControlCOMPC getTblControl()
        {
            TblControlCOMPC tblControl = new TblControlCOMPC();
            string sql = getQuerySql();

            // A SELECT with no FROM yields exactly one row, so the delegate runs once; a missing
            // ID_TABLA row makes its subquery NULL instead of removing the row.
            this.connectionSql.query(sql, delegate(IDataReader dataReader)
            {
                tblControl.UltimoMovimiento = MyHelpers.parseToInt(dataReader, "UltimoMovimientoKardex", 0);
                tblControl.ClaveObservacion = MyHelpers.parseToInt(dataReader, "UltimoClaveObservacion", 0);
                // Here the property names differ from the aliases: ClaveObservacionKardex takes
                // UltimoFolioObservacionKardex, and ClaveFolio takes UltimoFolioKardex.
                tblControl.ClaveObservacionKardex = MyHelpers.parseToInt(dataReader, "UltimoFolioObservacionKardex", 0);
                tblControl.ClaveFolio = MyHelpers.parseToInt(dataReader, "UltimoFolioKardex", 0);

            }, null);

            return tblControl;
        }

        public bool update(TblControlCOMPC tblControl)
        {
            bool isUpdate = false;
            string sql = queryUpdate(tblControl);
            // All four statements go to nonQuery as one string. The result is true when the
            // reported count is above zero, which a single matching row already gives, so it does
            // not show that all four rows changed.
            int rowsAffected = this.connectionSql.nonQuery(sql, null);
            isUpdate = rowsAffected > 0 ? true : false;
            return isUpdate;
        }

        private string getQuerySql()
        {
            string tableTblControl = FormatTableDatabase.getTableSae("TBLCONTROL");
            string query = "SELECT ";
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '44') as UltimoMovimientoKardex,", tableTblControl);
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '57') as UltimoClaveObservacion,", tableTblControl);
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '55') as UltimoFolioObservacionKardex,", tableTblControl);
            query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '32') as UltimoFolioKardex", tableTblControl);
            return query;
        }

        private string queryUpdate(TblControlCOMPC tblControl)
        {
            string tableTblControl = FormatTableDatabase.getTableSae("TBLCONTROL");
            string sql = "";
            // Each value is written as a quoted string, and each statement ends with a semicolon
            // so they join into one batch; for example, UltimoMovimiento 120 gives SET
            // ULT_CVE='120' WHERE ID_TABLA='44'.
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='44';", tableTblControl, tblControl.UltimoMovimiento);
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='57';", tableTblControl, tblControl.ClaveObservacion);
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='55';", tableTblControl, tblControl.ClaveObservacionKardex );
            sql += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='32';", tableTblControl, tblControl.ClaveFolio );
            return sql;
        }
    }
}
