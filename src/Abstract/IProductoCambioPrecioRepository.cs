/*
 * Declares ProductoCambioPrecio storage: save, a separate update path named updateFromBriletec,
 * and listing the products of an integer folio.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IProductoCambioPrecioRepository
    {
        bool save(ProductoCambioPrecio producto);
        bool updateFromBriletec(ProductoCambioPrecio producto);
        IEnumerable<ProductoCambioPrecio> getBy(int folio);
    }
}
