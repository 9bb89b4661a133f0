/*
 * Declares reading TblControlProv; its update takes only an integer clave, not a record.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface ITblControlProvRepository
    {
        TblControlProv getTblControl();
        bool update(int clave);
    }
}
