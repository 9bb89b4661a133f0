/*
 * Declares module lookups: three parameterless module lists for the cedis, sucursal and
 * consolidado views, and an integer tag found from a dashboard name together with a module name.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IModuloRepository
    {
        IEnumerable<Modulo> getModulosCedis();
        IEnumerable<Modulo> getModulosSucursal();
        IEnumerable<Modulo> getModulosConsolidado();
        int getTag(string dashboard, string nombreModulo);
    }
}
