/*
 * Lists, checks, fetches and inserts product lines in the SAE table built from "CLIN". Each method
 * builds SQL in a private helper, runs it through a fresh SqlConnectionDB and maps CVE_LIN,
 * DESC_LIN and CUENTA_COI onto LineaProducto. Text values go into quoted literals after escapeSql
 * doubles their single quotes. None of these methods catch database errors.
 */
using Model.Shared;
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;
using Model.Helpers;

namespace Model.Concrete
{
    public class SqlLineaProductoRepository : ILineaProductoRepository
    {
        public IEnumerable<LineaProducto> search()
        {
            var lineas = new List<LineaProducto>();

            var query = getQuerySql();
            var sqlConnect = new SqlConnectionDB();
            // Each callback run appends one line, so no rows give an empty list.
            sqlConnect.query(query, (dataReader) =>
            {
                var linea = new LineaProducto();
                linea.Linea = MyHelpers.parseToString(dataReader, "CVE_LIN");
                linea.Descripcion = MyHelpers.parseToString(dataReader, "DESC_LIN");
                linea.CuentaContable = MyHelpers.parseToString(dataReader, "CUENTA_COI");
                lineas.Add(linea);
            }, null);

            return lineas;
        }

        /// <summary>
        /// Returns true when nonQuery reports at least one inserted row; save does not call exist
        /// itself.
        /// </summary>
        public bool save(LineaProducto linea)
        {
            bool save = false;
            var query = queryInsert(linea);
            var sqlConnect = new SqlConnectionDB();
            var result = sqlConnect.nonQuery(query,null);
            save = (result >= 1);
            return save;
        }

        public bool exist(string linea)
        {
            bool exist = false;
            var query = queryExist(linea);

            var sqlConnect = new SqlConnectionDB();
            sqlConnect.query(query, (dataReader) =>
            {
                var count = MyHelpers.parseToInt(dataReader, "count" , 0);
                exist = ( count >= 1 );
            },null);

            return exist;
        }

        /// <summary>
        /// Returns null when no row matches the key; otherwise the last row read fills it.
        /// </summary>
        public LineaProducto getLineaBy(string linea)
        {
            LineaProducto lineaProducto = null ;
            var query = querySearch(linea);
            var sqlConnect = new SqlConnectionDB();
            sqlConnect.query(query, (dataReader) =>
            {
                lineaProducto = new LineaProducto();
                lineaProducto.Linea = MyHelpers.parseToString(dataReader, "CVE_LIN");
                lineaProducto.Descripcion = MyHelpers.parseToString(dataReader, "DESC_LIN");
                lineaProducto.CuentaContable = MyHelpers.parseToString(dataReader, "CUENTA_COI");
            },null);
            return lineaProducto;
        }

        private string getQuerySql()
        {
            var tableLinea = FormatTableDatabase.getTableSae("CLIN");
            // ISNULL turns a missing account into '', so search never hands parseToString a null
            // CUENTA_COI; querySearch selects * without it.
            var query = string.Format("SELECT CVE_LIN,DESC_LIN,ISNULL(CUENTA_COI,'') AS CUENTA_COI FROM {0}",tableLinea);
            return query;
        }

        private string queryInsert(LineaProducto linea)
        {
            var tableLinea = FormatTableDatabase.getTableSae("CLIN");
            // Every value is written as a quoted literal in the listed column order; Linea,
            // Descripcion and CuentaContable pass through escapeSql first.
            var query = string.Format("INSERT INTO {0}(CVE_LIN,DESC_LIN,ESUNGPO,CUENTA_COI,STATUS)" +
                               "VALUES('{1}','{2}','{3}','{4}', '{5}')",
                               tableLinea, escapeSql(linea.Linea), escapeSql(linea.Descripcion), linea.EsunGpo, escapeSql(linea.CuentaContable), linea.Estatus);
            return query;
        }
        private string queryExist(string linea)
        {
            var tableLinea = FormatTableDatabase.getTableSae("CLIN");
            // Exact match on CVE_LIN with no trimming, so a key with different padding counts as
            // absent.
            var query = string.Format("SELECT COUNT(*) AS count FROM {0} WHERE CVE_LIN='{1}'",
                tableLinea, escapeSql(linea));
            return query;
        }
        private string querySearch(string linea)
        {
            var tableLinea = FormatTableDatabase.getTableSae("CLIN");
            var query = string.Format("SELECT TOP 1 * FROM {0} WHERE CVE_LIN='{1}'",
                tableLinea, escapeSql(linea));
            return query;
        }

        private static string escapeSql(string value)
        {
            // E.g. O'X becomes O''X; null stays null and string.Format renders it empty.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
