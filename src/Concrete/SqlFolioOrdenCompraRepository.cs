/*
 * Reads and stores the last purchase-order number, kept in the SAE "FOLIOSC" row whose TIP_DOC is
 * 'o'. getUltimoFolio returns the stored number unchanged and updateFolio writes a given number
 * back, so incrementing is up to the caller. Reading opens its own SqlConnectionDB, while updating
 * goes through the connection given to the constructor.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.Concrete
{
    public class SqlFolioOrdenCompraRepository : IFolioOrdenCompraRepository
    {
        private ISqlConnectionDB connectionSql;
        /// <summary>
        /// Without an argument a new SqlConnectionDB is used, so another ISqlConnectionDB can be
        /// passed in.
        /// </summary>
        public SqlFolioOrdenCompraRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
                connectionSql = new SqlConnectionDB();
            this.connectionSql = connectionSql;
        }
        public FolioOrdenCompra getUltimoFolio()
        {
            var folio = new FolioOrdenCompra();
            var query = createQuery();
            var sqlConnect = new SqlConnectionDB();
            sqlConnect.query(query, (dataReader) => {
                folio.NumeroFolio = MyHelpers.parseToInt(dataReader, "ULT_DOC", 0);
            }, null);
            return folio;
        }

        public bool updateFolio(int numeroFolio)
        {
            bool update = false;
            var query = createUpdateQuery(numeroFolio);
            var result = connectionSql.nonQuery(query,null);
            // True when nonQuery reports at least one affected row.
            update = (result >= 1);
            return update;
        }

        private string createQuery()
        {
            var tableERP = FormatTableDatabase.getTableSae("FOLIOSC");
            var query = string.Format("SELECT ULT_DOC FROM {0} WHERE TIP_DOC = 'o'", tableERP);
            return query;
        }
        private string createUpdateQuery(int numeroFolio)
        {
            var tableERP = FormatTableDatabase.getTableSae("FOLIOSC");
            var query = string.Format("UPDATE {0} SET ULT_DOC={1} WHERE TIP_DOC = 'o'", tableERP, numeroFolio);
            return query;
        }
    }
}
