/*
 * Declares lookups of AltaFacturaSae records: one by document folio, or all that match a client
 * key.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IAltaFacturacionSaeRepository
    {
        AltaFacturaSae getByFolioDocumento(string folio);

        IEnumerable<AltaFacturaSae> getByClaveCliente(string claveCliente);
    }
}
