/*
 * Declares listing Remision records and saving a RemisionHeader.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IRemisionRepository
    {
        IEnumerable<Remision> getRemisiones();
        bool save(RemisionHeader remision);
    }
}
