/*
 * Declares listing TipoCliente values and finding one by its descripcion text.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface ITipoClienteRepository
    {
        IEnumerable<TipoCliente> getTipos();
        TipoCliente getTipoCliente(string descripcion);
    }
}
