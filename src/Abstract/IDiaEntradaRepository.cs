/*
 * Declares saving a DiaEntrada record and reading all of them back.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IDiaEntradaRepository
    {
        bool save(DiaEntrada entrada);

        IEnumerable<DiaEntrada> getAll();
    }
}
