using Model.Entities;
using System;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IFACTFRepository
    {
        bool save(FACTF fact);

        IEnumerable<FACTF> getAllEstatus();

        IEnumerable<FACTF> getBy(DateTime start, DateTime end);

        /// <summary>
        /// Records how far this document has been taken up by an invoice.
        /// </summary>
        bool updateAfectacionFromFactura(FACTF factF, TipoAfectacionEnlazado tipoEnlazado);

        /// <summary>
        /// Sets how far this invoice stays returned once a return is cancelled.
        /// </summary>
        bool updateAfectacionFromCancelacionDevolucion(FACTF factF, string enlazado);

        bool cancel(string folio, DateTime dateCancel);

        bool documentHasStatusCancel(string folio);

        /// <summary>
        /// Returns the type of the document linked to this folio.
        /// </summary>
        string getTipoDocumentoEnlazado(string folio);
    }
}
