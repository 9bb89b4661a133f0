/*
 * Implements IPROV_CLIBRepository without any storage: save ignores its argument and reports
 * success.
 */
using Model.Abstract;
using Model.Entities;

namespace Model.Mock
{
    public class MockPROV_CLIBRepository : IPROV_CLIBRepository
    {
        public bool save(PROV_CLIB clie)
        {
            return true;
        }
    }
}
