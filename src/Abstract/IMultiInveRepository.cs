/*
 * Declares MULT storage: save a Producto under an integer almacen key, update existence and the
 * sale or purchase dates of a MULT, and read a float existence by article key and almacen.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IMultiInveRepository
    {
        bool save(Producto inve, int claveAlmacen);
        bool updateExist(MULT mult);
        bool updateFechaVenta(MULT mult);
        bool updateFechaCompra(MULT mult);
        float getExist(string cveArt, int claveAlmacen);
    }
}
