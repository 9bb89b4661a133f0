/*
 * Declares FACTC access: a read of all statuses, a Save, and an update of linked affectation from
 * an invoice.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IFACTCRepository
    {
        IEnumerable<FACTC> getAllEstatus();

        bool Save(FACTC factc);

        bool updateAfectacionFromFactura(FACTC factc, TipoAfectacionEnlazado tipoEnlazado);
    }
}
