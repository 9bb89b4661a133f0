/*
 * Declares saving a ClaveProveedorProducto and fetching one back by its key string.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IClaveProveedorProductoRepository
    {
        bool save(ClaveProveedorProducto clave);

        ClaveProveedorProducto getBy(string clave);
    }
}
