/*
 * Declares a single save of an InfCli record, which returns a bool for success.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IInfCliRepository
    {
        bool save(InfCli info);
    }
}
