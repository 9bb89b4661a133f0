/*
 * Declares saving a TipoOrden, cancelling it, and updating its status.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface ITipoOrdenRepository
    {
        bool save(TipoOrden tipoOrden);
        bool cancel(TipoOrden tipoOrden);
        bool updateStatus(TipoOrden tipoOrden);
    }
}
