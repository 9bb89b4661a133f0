/*
 * Declares lookups of AltaFacturaRemisionSae records: a single one by document folio, or all that
 * match a client key.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IAltaFacturaRemisionSaeRepository
    {
        AltaFacturaRemisionSae getByFolioDocumento(string folio);

        IEnumerable<AltaFacturaRemisionSae> getByClaveCliente(string claveCliente);
    }
}
