/*
 * Declares MayoristaProducto storage keyed by mayorista id: list its products, save, update, check
 * existence, and delete all products of one mayorista.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IMayoristaProductoRepository
    {
        IEnumerable<MayoristaProducto> getProductosBy(int mayoristaId);

        bool save(MayoristaProducto producto);

        bool deleteAllBy(int mayoristaId);

        bool exist(MayoristaProducto producto);

        bool update(MayoristaProducto producto);
    }
}
