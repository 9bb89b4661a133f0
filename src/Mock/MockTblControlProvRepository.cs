/*
 * getTblControl returns a new TblControlProv with default property values on each call; update
 * ignores clave and reports success.
 */
using Model.Abstract;
using Model.Entities;

namespace Model.Mock
{
    public class MockTblControlProvRepository : ITblControlProvRepository
    {

        public TblControlProv getTblControl()
        {
            var tbl = new TblControlProv() { };
            return tbl;
        }

        public bool update(int clave)
        {
            return true;
        }
    }
}
