/*
 * Declares saving PAGA_DET rows, deleting them by docto, and counting rows for a refer and
 * proveedor key.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IPAGA_DETRepository
    {
        bool Save(PAGA_DET paga_det);
        bool delete(string docto);
        int countRegistros(string refer, string cveProv);
    }
}
