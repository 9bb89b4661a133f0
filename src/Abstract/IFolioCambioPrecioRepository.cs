/*
 * Declares a single read of the latest FolioCambioPrecio through getUltimoFolio.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IFolioCambioPrecioRepository
    {
        FolioCambioPrecio getUltimoFolio();
    }
}
