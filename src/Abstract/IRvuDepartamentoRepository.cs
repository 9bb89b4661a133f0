/*
 * Declares listing RvuDepartamento rows for a ConfiguracionRVU over a from and to DateTime range.
 */
using Model.Entities;
using System;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IRvuDepartamentoRepository
    {
        IEnumerable<RvuDepartamento> getDepartamentos(ConfiguracionRVU config, DateTime from, DateTime to);
    }
}
