/*
 * Declares FACTR access: a save, and reads of all statuses or by date range. It also has
 * linked-affectation updates from an invoice or from its cancellation, a cancel by folio with the
 * server's date, and a cancel-status check.
 */
using Model.Entities;
using System;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IFACTRRepository
    {
        bool save(FACTR factr);

        IEnumerable<FACTR> getAllEstatus();

        IEnumerable<FACTR> getBy(DateTime start, DateTime end);

        bool updateAfectacionFromFactura(FACTR factc, TipoAfectacionEnlazado tipoEnlazado);

        bool updateAfectacionFromCancelacionFactura(FACTR factR, string enlazado);

        bool cancel(string folio, DateTime dateServer);

        bool documentHasStatusCancel(string folio);
    }
}
