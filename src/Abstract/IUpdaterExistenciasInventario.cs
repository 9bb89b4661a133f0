/*
 * Declares updating the existences of an Inve record within an integer almacen.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IUpdaterExistenciasInventario
    {
        bool Update(Inve inve, int almacen);
    }
}
