/*
 * Declares PAGA_M operations: save, delete by docto on either the compra or the devolucion path,
 * an existence check by refer for each path, and marking a refer as cancelled.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IPAGA_MRepository
    {
        bool Save(PAGA_M paga_m);
        bool deleteFromCompra(string docto);
        bool deleteFromDevolucionCompra(string docto);
        bool existCompra(string refer);
        bool existDevolucionCompra(string refer);
        bool updateAsCancel(string refer);
    }
}
