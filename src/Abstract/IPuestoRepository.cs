/*
 * Declares listing every Puesto record.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IPuestoRepository
    {
        IEnumerable<Puesto> getAll();
    }
}
