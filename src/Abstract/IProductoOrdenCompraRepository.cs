/*
 * Declares ProductoOrdenCompra lookups and save: getProductos comes with no argument or with a
 * proveedor key, getProductosBy takes free search text, and getProductoBy returns one product by
 * article key.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IProductoOrdenCompraRepository
    {
        IEnumerable<ProductoOrdenCompra> getProductos();
        IEnumerable<ProductoOrdenCompra> getProductosBy(string textToSearch);
        /// <summary>
        /// Overloads the parameterless getProductos; this string is a proveedor key, unlike the
        /// search text taken by getProductosBy.
        /// </summary>
        IEnumerable<ProductoOrdenCompra> getProductos(string claveProveedor);
        ProductoOrdenCompra getProductoBy(string claveArt);
        bool save(ProductoOrdenCompra producto);
    }
}
