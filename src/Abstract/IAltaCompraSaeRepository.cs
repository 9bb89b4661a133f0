/*
 * Declares lookups of AltaCompraSae records: one by document folio, or all that match a supplier
 * key.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IAltaCompraSaeRepository
    {
        AltaCompraSae getByFolioDocumento(string folio);

        IEnumerable<AltaCompraSae> getByClaveProveedor(string claveProveedor);
    }
}
