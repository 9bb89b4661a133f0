/*
 * Declares saving a PAR_FACTC partida and updating its PXS value.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IPAR_FACTCRepository
    {
        bool Save(PAR_FACTC partida);
        bool updatePXS(PAR_FACTC partida);
    }
}
