/*
 * Declares one read that returns every Costeo record as a sequence.
 */
using System.Collections.Generic;
using Model.Entities;

namespace Model.Abstract
{
    public interface ICosteoRepository
    {
        IEnumerable<Costeo> getAll();
    }
}
