/*
 * Declares PAR_COMPC partida access for a document: save, list by folio, per-partida reads of PXR
 * and the movement number, a PXR update, and summed PXR and CANT for the whole document returned
 * inside a single PAR_COMPC.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IPAR_COMPCRepository
    {
        PAR_COMPC getSumPXRAndCANT(string claveDocumento);
        bool save(PAR_COMPC parCompc);
        IEnumerable<PAR_COMPC> getBy(string folio);
        /// <summary>
        /// A single partida is addressed by document key, article key and numPartida together; this
        /// triple is shared by getNumMov and updatePXR.
        /// </summary>
        float getPXR(string claveDocumento, string claveArticulo, int numPartida);
        int getNumMov(string claveDocumento, string claveArticulo, int numPartida);
        bool updatePXR(string claveDocumento, string claveArticulo, int numPartida, float PXR);
    }
}
