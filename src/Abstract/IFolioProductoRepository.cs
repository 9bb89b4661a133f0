/*
 * Declares a single read of the latest FolioProducto through getUltimoFolio.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IFolioProductoRepository
    {
        FolioProducto getUltimoFolio();
    }
}
