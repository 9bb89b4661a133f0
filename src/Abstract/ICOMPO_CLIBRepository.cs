/*
 * Declares a single Save of a COMPO_CLIB record, which returns a bool for success.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface ICOMPO_CLIBRepository
    {
        bool Save(COMPO_CLIB compcClib);
    }
}
