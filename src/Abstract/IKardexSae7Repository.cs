/*
 * Declares saving a KardexSae7 record and fetching one by a ParametrosBusquedaKardex value.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IKardexSae7Repository
    {
        bool save(KardexSae7 kardex);

        KardexSae7 getBy(ParametrosBusquedaKardex parametrosBusqueda);
    }
}
