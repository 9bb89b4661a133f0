/*
 * Declares a single Save of a COMPC_CLIB record, which returns a bool for success.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface ICOMPC_CLIBRepository
    {
        bool Save(COMPC_CLIB compcClib);
    }
}
