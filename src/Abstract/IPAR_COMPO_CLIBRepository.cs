/*
 * Declares a single boolean-returning save for PAR_COMPO_CLIB records.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IPAR_COMPO_CLIBRepository
    {
        bool save(PAR_COMPO_CLIB parClib);
    }
}
