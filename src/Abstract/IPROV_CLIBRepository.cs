/*
 * Declares a single boolean-returning save for PROV_CLIB records.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IPROV_CLIBRepository
    {
        bool save(PROV_CLIB clie);
    }
}
