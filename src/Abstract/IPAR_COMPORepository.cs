/*
 * Declares PAR_COMPO partida access with the same shape as PAR_COMPC: summed PXR and CANT packed
 * into one PAR_COMPO, a PXR read and update keyed by document, article and numPartida, save, and
 * listing by folio.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IPAR_COMPORepository
    {
        PAR_COMPO getSumPXRAndCANT(string claveDocumento);
        float getPXR(string claveDocumento, string claveArticulo, int numPartida);
        bool updatePXR(string claveDocumento, string claveArticulo, int numPartida, float PXR);
        bool save(PAR_COMPO parCompo);
        IEnumerable<PAR_COMPO> getBy(string folio);
    }
}
