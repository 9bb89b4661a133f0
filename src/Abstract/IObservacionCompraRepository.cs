/*
 * Declares a single boolean-returning save for an Observacion record.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IObservacionCompraRepository
    {
        bool save(Observacion observacion);
    }
}
