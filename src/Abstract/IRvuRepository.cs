/*
 * Declares listing RegistroRVU rows for a ConfiguracionRVU, a from and to DateTime range, and a
 * FiltroRvu.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IRvuRepository
    {
        IEnumerable<RegistroRVU> getBy(ConfiguracionRVU config,DateTime from, DateTime to, FiltroRvu filtro);
    }
}
