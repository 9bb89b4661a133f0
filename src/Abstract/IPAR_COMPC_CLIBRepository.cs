/*
 * Declares a single boolean-returning save for PAR_COMPC_CLIB records.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IPAR_COMPC_CLIBRepository
    {
        bool save(PAR_COMPC_CLIB parClib);
    }
}
