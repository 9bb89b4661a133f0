/*
 * Declares MULT access per article and warehouse: an existence check, a lookup, an update and a
 * save.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IMULTRepository
    {
        bool existArticuloEnAlmacen(string cveArticulo, int cveAlmacen);

        MULT getBy(string cveArticulo, int cveAlmacen);

        bool update(MULT mult);

        bool save(MULT mult);
    }
}
