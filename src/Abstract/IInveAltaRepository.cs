/*
 * Declares a single save of an InveAlta record, which returns a bool for success.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IInveAltaRepository
    {
        bool save(InveAlta inveAlta);
    }
}
