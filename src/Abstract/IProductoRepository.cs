/*
 * Declares Producto storage: list all, fetch by clave, save, and check whether a clave exists.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IProductoRepository
    {
        IEnumerable<Producto> getProductos();
        Producto getBy(string clave);
        bool Save(Producto producto);
        bool Exist(string clave);
    }
}
