/*
 * Declares one sales line: binding and assignment flags, product, quantity, commission, discount,
 * almacen number, unit price, price with margin, TipoVenta, Linea and an Observacion.
 */
namespace Model.Entities
{
    public interface IDocumentoBaseFactura_Partida
    {
        bool IsBindingToDocument { get; set; }
        bool IsAssigned { get; set; }
        string Producto { get; set; }
        float Cantidad { get; set; }
        float Comision { get; set; }
        float Descuento { get; set; }
        int NumeroAlmacen { get; set; }
        float PrecioUnitario { get; set; }
        /// <summary>
        /// PrecioConMargen can be written here directly or through setPrecioConMargen; the contract
        /// itself does not link the two.
        /// </summary>
        float PrecioConMargen { get; set; }
        /// <summary>
        /// TipoVenta and Linea have the same types as the tipoVenta and lineaProducto inputs of
        /// IPoliticaDeDescuentoRepository.getPrecioConMargen.
        /// </summary>
        TipoVenta TipoVenta { get; set; }
        string Linea { get; set; }
        Observacion Observacion { get; set; }
        void setPrecioConMargen(float precioConMargen);
    }
}
