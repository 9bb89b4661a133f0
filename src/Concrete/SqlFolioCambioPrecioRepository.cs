/*
 * Hands out the next price-change number: reads IdCambioPrecio from the ERP table FolioProducto,
 * adds one and writes that value back before returning it, with separate connections for the read
 * and the write.
 */
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.Concrete
{
    public class SqlFolioCambioPrecioRepository : Abstract.IFolioCambioPrecioRepository
    {
        public FolioCambioPrecio getUltimoFolio()
        {
            var folio = new FolioCambioPrecio();
            var query = createQuery();
            var sqlConnect = new SqlConnectionDB();
            sqlConnect.query(query, (dataReader) =>
            {
                // A stored 41 gives 42, both returned and saved; if no row is read, Folio keeps
                // its constructed value and that value is still written back.
                folio.Folio = MyHelpers.parseToInt(dataReader, "IdCambioPrecio", 0) + 1;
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
            var query = string.Format("SELECT TOP 1 IdCambioPrecio From {0}", tableERP);
            return query;
        }

        private string createUpdateQuery(int id)
        {
            var tableERP = FormatTableDatabase.getTableErp("FolioProducto");
            var query = string.Format("UPDATE {0} SET IdCambioPrecio={1}",tableERP, id);
            return query;
        }
    }
}
