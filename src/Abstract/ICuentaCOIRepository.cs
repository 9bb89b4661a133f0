/*
 * Declares reads of CuentaCOI accounts, either all of them or those that match a filter string.
 */
using System.Collections.Generic;
using Model.Entities;

namespace Model.Abstract
{
    public interface ICuentaCOIRepository
    {
        IEnumerable<CuentaCOI> getCuentas();

        IEnumerable<CuentaCOI> getCuentasByFilter(string filter);
    }
}
