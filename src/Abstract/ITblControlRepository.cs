/*
 * Declares reading the TblControl record and writing back a whole record.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface ITblControlRepository
    {
        TblControl getTblControl();
        bool update(TblControl tblControl);
    }
}
