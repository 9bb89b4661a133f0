/*
 * Declares PAR_FACTF partida save, listing by document key, a PXS update that takes a whole
 * partida, and a movement number read by document, article and numPartida.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IPAR_FACTFRepository
    {
        bool save(PAR_FACTF partida);
        IEnumerable<PAR_FACTF> getBy(string claveDocumento);
        bool updatePXS(PAR_FACTF partida);
        int getNumMov(string claveDocumento, string claveArticulo, int numPartida);
    }
}
