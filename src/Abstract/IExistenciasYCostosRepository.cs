/*
 * Declares reads of ExistenciasYCostos rows, either those for one department or the department
 * list.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IExistenciasYCostosRepository
    {
        IEnumerable<ExistenciasYCostos> getByDepto(string depto);

        IEnumerable<ExistenciasYCostos> getDeptos();
    }
}
