/*
 * getTblControl builds a new TblControlClie with Clave 13 on each call, and update ignores clave,
 * so the value never advances.
 */
using Model.Abstract;
using Model.Entities;

namespace Model.Mock
{
    public class MockTblControlClieRepository : ITblControlClieRepository
    {
        public TblControlClie getTblControl()
        {
            return new TblControlClie() { Clave = 13 };
        }

        public bool update(int clave)
        {
            return true;
        }
    }
}
