/*
 * Declares lookups of AltaCompraDevolucionSae records: one by document folio string, or a sequence
 * matching a supplier key.
 */
using System.Collections.Generic;
using Model.Entities;

namespace Model.Abstract
{
    public interface IAltaCompraDevolucionSaeRepository
    {
        AltaCompraDevolucionSae getByFolioDocumento(string folio);

        IEnumerable<AltaCompraDevolucionSae> getByClaveProveedor(string claveProveedor);
    }
}
