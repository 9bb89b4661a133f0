/*
 * Declares a read of the Compra records that fall between two dates, from and to.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Abstract
{
    public interface ICompraRepository
    {
        IEnumerable<Compra> getCompras(DateTime from, DateTime to);
    }
}
