/*
 * Declares listing PosVsSae comparison rows for a single DateTime day.
 */
using Model.Entities;
using System;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IPosVsSaeRepository
    {
        IEnumerable<PosVsSae> getBy(DateTime day);
    }
}
