/*
 * Declares lookups of AltaCotizacionSae records: one by document folio, or all that match a client
 * key.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IAltaCotizacionSaeRepository
    {
        AltaCotizacionSae getByFolioDocumento(string folio);

        IEnumerable<AltaCotizacionSae> getByClaveCliente(string claveCliente);
    }
}
