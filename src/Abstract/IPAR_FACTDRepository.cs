/*
 * Declares PAR_FACTD partida save, listing by document key, and a movement number read addressed
 * by document, article and numPartida.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IPAR_FACTDRepository
    {
        bool save(PAR_FACTD partida);
        IEnumerable<PAR_FACTD> getBy(string claveDocumento);
        int getNumMov(string claveDocumento, string claveArticulo, int numPartida);
    }
}
