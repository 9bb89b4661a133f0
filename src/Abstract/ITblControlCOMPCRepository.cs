/*
 * Declares reading the TblControlCOMPC record and writing back a whole record.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface ITblControlCOMPCRepository
    {
        TblControlCOMPC getTblControl();
        bool update(TblControlCOMPC tblControl);
    }
}
