/*
 * Declares FACTD access: a save, a read of all statuses, a cancel by folio with the server's date,
 * and a cancel-status check.
 */
using System;
using System.Collections.Generic;
using Model.Entities;

namespace Model.Abstract
{
    public interface IFACTDRepository
    {
        bool save(FACTD factd);

        IEnumerable<FACTD> getAllEstatus();

        bool cancel(string folio, DateTime dateOfServer);

        bool documentHasStatusCancel(string folio);
    }
}
