/*
 * Declares one read that returns all ClasificacionContable entries as a sequence.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IClasificacionContableRepository
    {
        IEnumerable<ClasificacionContable> getAll();
    }
}
