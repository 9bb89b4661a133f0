/*
 * Declares access to COMPD documents: queries by date range or all of them, a save, a cancel by
 * document key with the server's date, and a cancel-status check by folio.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Abstract
{
    public interface ICOMPDRepository
    {
        IEnumerable<COMPD> getBy(DateTime from, DateTime to);

        IEnumerable<COMPD> getAll();

        bool save(COMPD compd);

        bool cancel(string cve_doc, DateTime dateServer);

        bool documentHasStatusCancel(string folio);
    }
}
