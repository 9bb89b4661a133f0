/*
 * Declares saving a KardexSae7 entry and checking whether it already exists.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IRegisterMinveRepository
    {
        bool save(KardexSae7 kardex);
        bool exist(KardexSae7 kardex);
    }
}
