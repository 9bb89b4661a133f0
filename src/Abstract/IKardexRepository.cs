/*
 * Declares a single save of a Kardex record, which returns a bool for success.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IKardexRepository
    {
        bool save(Kardex kardex);
    }
}
