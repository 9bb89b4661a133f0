/*
 * Declares Minve reads between two dates under a ConfiguracionRVU: one grouped result for a key,
 * or the rows that match a FiltroRvu.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Abstract
{
    public interface IMinveRepository
    {
        Minve getGroupBy(ConfiguracionRVU config, DateTime from, DateTime to, string clave);

        IEnumerable<Minve> getBy(ConfiguracionRVU config, DateTime from, DateTime to, FiltroRvu filtro);
    }
}
