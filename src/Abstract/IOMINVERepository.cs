/*
 * Declares a single boolean-returning save for an OMINVE record.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IOMINVERepository
    {
        bool Save(OMINVE ominve);
    }
}
