/*
 * Declares save, update and lookup by string clave for Precios records.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IPrecioRepository
    {
        bool save(Precios precios);
        Precios getBy(string clave);
        bool update(Precios precios);
    }
}
