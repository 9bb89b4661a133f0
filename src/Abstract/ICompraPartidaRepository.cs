/*
 * Declares a read of the CompraPartida lines that belong to a key string.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface ICompraPartidaRepository
    {
        IEnumerable<CompraPartida> getPartidas(string clave);
    }
}
