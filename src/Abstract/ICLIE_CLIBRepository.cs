/*
 * Declares a single save of a CLIE_CLIB record, which returns a bool for success.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface ICLIE_CLIBRepository
    {
        bool save(CLIE_CLIB clie);
    }
}
