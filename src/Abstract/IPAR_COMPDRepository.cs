/*
 * Declares PAR_COMPD partida save, listing by folio, and a movement number read addressed by
 * document, article and numPartida.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IPAR_COMPDRepository
    {
        bool save(PAR_COMPD parCompc);
        IEnumerable<PAR_COMPD> getBy(string folio);
        int getNumMov(string claveDocumento, string claveArticulo, int numPartida);
    }
}
