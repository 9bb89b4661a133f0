/*
 * Declares inventory operations on a RegistroHistorialInve within an integer almacen: update, an
 * existence check, and register.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IUpdaterInventario
    {
        bool update(RegistroHistorialInve registro, int claveAlmacen);
        bool exist(RegistroHistorialInve registro, int claveAlmacen);
        bool register(RegistroHistorialInve registro, int claveAlmacen);
    }
}
