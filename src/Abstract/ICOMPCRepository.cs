/*
 * Declares access to COMPC documents: queries by date range, all of them, or by supplier key; a
 * save; a cancel by document key with the server's date; and a cancel-status check by folio. It
 * also has two updates of linked affectation, one after a return and one after a return's
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Entities;

namespace Model.Abstract
{
    public interface ICOMPCRepository
    {
        IEnumerable<COMPC> getBy(DateTime from, DateTime to);

        IEnumerable<COMPC> getAll();

        bool save(COMPC compc);

        IEnumerable<COMPC> getComprasBy(string claveProveedor);

        bool cancel(string cve_doc, DateTime dateServer);

        bool documentHasStatusCancel(string folio);

        bool updateAfectacionFromCancelacionDevolucion(COMPC compc, string enlazado, string tipoDocumento);

        bool updateAfectacionFromDevolucion(COMPC compc, TipoAfectacionEnlazado tipoAfectacion);
    }
}
