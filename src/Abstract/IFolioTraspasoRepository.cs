/*
 * Declares a FolioTraspaso lookup by a branch number string and a TipoDocumentoFolioTraspaso
 * value.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IFolioTraspasoRepository
    {
        FolioTraspaso getFolio(string numeroSucursal, TipoDocumentoFolioTraspaso tipo);
    }
}
