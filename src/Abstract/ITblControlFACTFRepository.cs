/*
 * Declares reading the TblControlFACTF record and writing back a whole record.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface ITblControlFACTFRepository
    {
        TblControlFACTF getTblControl();
        bool update(TblControlFACTF tblControl);
    }
}
