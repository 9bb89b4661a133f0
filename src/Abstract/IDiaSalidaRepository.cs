/*
 * Declares saving a DiaSalida record and reading all of them back.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IDiaSalidaRepository
    {
        bool save(DiaSalida salida);

        IEnumerable<DiaSalida> getAll();
    }
}
