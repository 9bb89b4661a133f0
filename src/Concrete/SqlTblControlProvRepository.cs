/*
 * Reads and writes the ULT_CVE value kept in the SAE TBLCONTROL row whose ID_TABLA is '12'.
 * getTblControl returns it in a TblControlProv, and update overwrites it with the caller's value.
 * Both run as separate statements on the ISqlConnectionDB that is given to the constructor or
 * created there when none is passed.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.Concrete {
    public class SqlTblControlProvRepository:ITblControlProvRepository {
        private ISqlConnectionDB connectionSql = null;
        public SqlTblControlProvRepository(ISqlConnectionDB connectionSql = null) {
            if (connectionSql == null) {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// If no row with ID_TABLA '12' exists, the callback never sets Clave, which keeps the
        /// default of a new TblControlProv.
        /// </summary>
        public TblControlProv getTblControl() {
            TblControlProv tblControl = new TblControlProv();
            string sql = getQuerySql();
            connectionSql.query(sql, (dataReader) => {
                tblControl.Clave = MyHelpers.parseToInt(dataReader, "ULT_CVE");
            });
            return tblControl;
        }

        /// <summary>
        /// The result is true only when nonQuery reports at least one changed row.
        /// </summary>
        public bool update(int clave) {
            bool hayActualizacion = false;
            string sql = queryUpdate(clave);
            int linesAffected = connectionSql.nonQuery(sql);
            hayActualizacion = linesAffected > 0;
            return hayActualizacion;
        }
        

        private string getQuerySql() {
            string tableTblControl = FormatTableDatabase.getTableSae("TBLCONTROL");
            string sql = " ";
            sql += string.Format(@"SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '12'", tableTblControl);
            return sql;
        }

        private string queryUpdate(int clave) {
            string tableTblControl = FormatTableDatabase.getTableSae("TBLCONTROL");
            string sql = "";
            // The integer goes into the SQL text inside quotes, so a clave of 7 becomes
            // ULT_CVE='7'.
            sql += string.Format(@"UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='12';", tableTblControl, clave);
            return sql;
        }
    }
}
