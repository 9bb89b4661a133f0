/*
 * Declares the product backup store: an emptiness check, backing up one RespaldoProducto with an
 * integer result, clearing the backup, and listing the backed-up products.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IRespaldoProductoRepository
    {
        bool isEmpty();
        int respaldar(RespaldoProducto producto);
        void vaciarInventarioRespaldo();
        IEnumerable<RespaldoProducto> getProductos();
    }
}
