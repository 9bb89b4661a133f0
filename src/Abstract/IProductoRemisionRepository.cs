/*
 * Declares a single boolean-returning Save for ProductoRemision records.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IProductoRemisionRepository
    {
        bool Save(ProductoRemision producto);
    }
}
