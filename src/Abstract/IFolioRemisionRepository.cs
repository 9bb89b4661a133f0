/*
 * Declares reading the latest FolioRemision and setting a new number through updateFolio.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IFolioRemisionRepository
    {
        FolioRemision getUltimoFolio();
        
        bool updateFolio(int numeroFolio);
    }
}
