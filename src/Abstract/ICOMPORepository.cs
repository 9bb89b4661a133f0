/*
 * Declares access to COMPO documents: a listing, a lookup by folio, a save, and a cancel with the
 * server's date. It also has updates of linked affectation driven by a purchase or by its
 * cancellation.
 */
using Model.Entities;
using System;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface ICOMPORepository
    {
        IEnumerable<COMPO> getAll();

        COMPO getBy(string folio);

        bool save(COMPO compo);

        bool updateAfectacionFromCompra(COMPO compo, TipoAfectacionEnlazado tipoAfectacion);

        bool updateAfectacionFromCancelacionCompra(COMPO compo, string enlazado);
        
        bool cancel(string cveDoc, DateTime dateOfServer);
    }
}
