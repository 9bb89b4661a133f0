/*
 * Declares margin lookups keyed by a TipoVenta, vendor key, product line and client: one applies
 * the margin to a supplied price and returns the new price, the other returns the margin itself.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IPoliticaDeDescuentoRepository
    {
        float getPrecioConMargen(TipoVenta tipoVenta, float precio, string claveVend, string lineaProducto, string cliente);
        /// <summary>
        /// The nullable float lets an implementation report that no margin applies as null,
        /// distinct from a margin of zero.
        /// </summary>
        float? getMargen(TipoVenta tipoVenta, string claveVend, string lineaProducto, string cliente);
    }
}
