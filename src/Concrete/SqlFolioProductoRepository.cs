/*
 * Hands out the next product number: reads Id from the ERP table FolioProducto, adds one and
 * stores that value before returning it, with separate connections for the read and for the write.
 */
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.Concrete
{
    public class SqlFolioProductoRepository : Abstract.IFolioProductoRepository
    {
        public FolioProducto getUltimoFolio()
        {
            var folio = new FolioProducto();
            var query = createQuery();
            var sqlConnect = new SqlConnectionDB();
            sqlConnect.query(query, (dataReader) =>
            {
                // A stored Id of 99 gives 100, both returned and written; with no row, Folio keeps
                // its constructed value and that is what gets written.
                folio.Folio = MyHelpers.parseToInt(dataReader, "Id", 0) + 1;
            }, null);
            updateFolio(folio.Folio);
            return folio;
        }

        private void updateFolio(int folio)
        {
            var query = createUpdateQuery(folio);
            var sqlConnect = new SqlConnectionDB();
            sqlConnect.nonQuery(query,null);
        }

        private string createQuery()
        {
            var tableERP = FormatTableDatabase.getTableErp("FolioProducto");
            var query = string.Format("SELECT TOP 1 Id From {0}", tableERP);
            return query;
        }

        private string createUpdateQuery(int id)
        {
            var tableERP = FormatTableDatabase.getTableErp("FolioProducto");
            var query = string.Format("UPDATE {0} SET Id={1}",tableERP, id);
            return query;
        }
    }
}
