/*
 * Declares reading TblControlClie; its update takes only an integer clave, not a record.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface ITblControlClieRepository
    {
        TblControlClie getTblControl();
        bool update(int clave);
    }
}
