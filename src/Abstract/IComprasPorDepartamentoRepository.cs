/*
 * Declares a read of ComprasPorDepartamento rows for purchases between a from date and a to date.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Abstract
{
    public interface IComprasPorDepartamentoRepository
    {
        IEnumerable<ComprasPorDepartamento> getCompras(DateTime from, DateTime to);
    }
}
