/*
 * Implements ICLIE_CLIBRepository without any storage: save ignores its argument and reports
 * success.
 */
using Model.Abstract;
using Model.Entities;

namespace Model.Mock
{
    public class MockCLIE_CLIBRepository : ICLIE_CLIBRepository
    {
        public bool save(CLIE_CLIB clie)
        {
            return true;
        }
    }
}
