/*
 * Declares listing every RegistroReporteMultialmacen report row.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IReporteMultialmacenRepository
    {
        IEnumerable<RegistroReporteMultialmacen> getAll();
    }
}
