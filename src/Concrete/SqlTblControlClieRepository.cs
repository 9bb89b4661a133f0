/*
 * Reads and writes the ULT_CVE value kept in the SAE TBLCONTROL row whose ID_TABLA is '0'.
 * getTblControl returns the stored value, and update replaces it with a value the caller chooses.
 * These are two separate statements over one ISqlConnectionDB, which is either passed to the
 * constructor or created there when none is given.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.Concrete {
    public class SqlTblControlClieRepository:ITblControlClieRepository {
        private ISqlConnectionDB connectionSql = null;
        public SqlTblControlClieRepository(ISqlConnectionDB connectionSql = null) {
            if (connectionSql == null) {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// If the query returns no row, the callback never runs and Clave keeps the value a new
        /// TblControlClie starts with.
        /// </summary>
        public TblControlClie getTblControl() {
            TblControlClie tblControl = new TblControlClie();
            string sql = getQuerySql();
            connectionSql.query(sql, (dataReader) => {
                tblControl.Clave = MyHelpers.parseToInt(dataReader, "ULT_CVE");
            });
            return tblControl;
        }

        /// <summary>
        /// Returns true when at least one row changed, so false means no row with ID_TABLA '0' was
        /// updated.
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
            sql += string.Format(@"SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '0'", tableTblControl);
            return sql;
        }

        private string queryUpdate(int clave) {
            string tableTblControl = FormatTableDatabase.getTableSae("TBLCONTROL");
            string sql = "";
            // The integer goes into the SQL text inside quotes, so a clave of 15 becomes
            // ULT_CVE='15'.
            sql += string.Format(@"UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA='0';", tableTblControl, clave);
            return sql;
        }
    }
}
