/*
 * Declares MayoristaProveedorProducto storage: list the products for an id, save one, and delete
 * all of them for a mayorista id.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IMayoristaProveedorProductoRepository
    {
        IEnumerable<MayoristaProveedorProducto> getProductosBy(int mayoristaProveedorId);

        bool save(MayoristaProveedorProducto producto);

        bool deleteAllBy(int mayoristaId);
    }
}
