/*
 * Declares PAR_FACTR partida access: summed PXS and CANT packed into one PAR_FACTR, a PXS read by
 * document, article and numPartida, listing by document, save, and a PXS update from a whole
 * partida.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IPAR_FACTRRepository
    {
        PAR_FACTR getSumPXSAndCANT(string claveDocumento);
        float getPXS(string claveDocumento, string claveArticulo, int numPartida);
        IEnumerable<PAR_FACTR> getBy(string claveDocumento);
        bool save(PAR_FACTR partida);
        bool updatePXS(PAR_FACTR partida);
    }
}
