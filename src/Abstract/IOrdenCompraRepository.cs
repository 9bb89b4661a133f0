/*
 * Declares order storage: save an OrdenCompra, fetch one by string clave, list a proveedor's
 * orders through two variants, getOrdenesBy and getAllOrdenesBy, whose difference rests with the
 * implementation, and get an order's products as a List.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IOrdenCompraRepository
    {
        bool save(OrdenCompra orden);
        OrdenCompra getBy(string clave);
        IEnumerable<OrdenCompra> getOrdenesBy(string claveProveedor);
        IEnumerable<OrdenCompra> getAllOrdenesBy(string claveProveedor);
        List<ProductoOrdenCompra> getProductosBy(string clave);
    }
}
