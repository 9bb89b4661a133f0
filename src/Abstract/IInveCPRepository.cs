/*
 * Declares a single save of an InveCP record, which returns a bool for success.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IInveCPRepository
    {
        bool save(InveCP inveCP);
    }
}
