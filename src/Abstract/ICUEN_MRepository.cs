/*
 * Declares a save and a delete of a CUEN_M record, each returning a bool for success.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface ICUEN_MRepository
    {
        bool save(CUEN_M cuenM);

        bool delete(CUEN_M cuenM);
    }
}
