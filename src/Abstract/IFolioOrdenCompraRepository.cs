/*
 * Declares reading the latest FolioOrdenCompra and setting its number through updateFolio.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IFolioOrdenCompraRepository
    {
        FolioOrdenCompra getUltimoFolio();

        bool updateFolio(int numeroFolio);
    }
}
