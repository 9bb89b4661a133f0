/*
 * Declares listing every RegistroReporteMultialmacenVentas report row.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IReporteMultialmacenVentasRepository
    {
        IEnumerable<RegistroReporteMultialmacenVentas> getAll();
    }
}
