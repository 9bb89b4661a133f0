/*
 * Declares storage for AltaReparticionMercancia records and their product rows: a full listing,
 * lookups by folio, and save, cancel and status updates that each return a bool. It also gives the
 * last id and maps a set of ids to their folio strings.
 */
using System.Collections.Generic;
using Model.Entities;

namespace Model.Abstract
{
    public interface IAltaReparticionMercanciaRepository
    {
        IEnumerable<AltaReparticionMercancia> getAll();

        IEnumerable<AltaReparticionMercancia> getBy(string folio);

        IEnumerable<AltaReparticionMercancia_Producto> getProductosBy(string folio);

        bool save(AltaReparticionMercancia reparticion);

        bool updateAsCancel(AltaReparticionMercancia reparticion);

        int getLastId();

        IEnumerable<string> getFoliosPorId(IEnumerable<int> ids);

        bool updateEstatus(string folio, string estatus);

        bool ordenConCompra(string cveDoc);
    }
}
