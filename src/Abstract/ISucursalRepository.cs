/*
 * Declares listing sucursal names as plain strings.
 */
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface ISucursalRepository
    {
        IEnumerable<string> getSucursales();
    }
}
