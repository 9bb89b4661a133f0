/*
 * Declares UnidadMedida lookups: list all, check whether a unit string exists, and fetch by that
 * unit string.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IUnidadMedidaRepository
    {
        IEnumerable<UnidadMedida> getUnidades();
        bool exist(string unidad);
        UnidadMedida getUnidadBy(string unidad);
    }
}
