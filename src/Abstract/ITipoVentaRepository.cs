/*
 * Declares listing TipoVenta values and fetching one by integer clave.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface ITipoVentaRepository
    {
        IEnumerable<TipoVenta> getTipos();
        TipoVenta getTipoVenta(int clave);
    }
}
