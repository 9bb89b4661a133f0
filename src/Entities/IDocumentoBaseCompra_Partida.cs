/*
 * Declares one purchase document line: binding and assignment flags, product, discount, almacen
 * number, an Observacion, and a get-only TotalPartida.
 */
namespace Model.Entities
{
    public interface IDocumentoBaseCompra_Partida
    {
        bool IsBindingToDocument { get; set; }
        bool IsAssigned { get; set; }
        string Producto { get; set; }
        float Descuento { get; set; }
        float TotalPartida { get; }
        int NumeroAlmacen { get; set; }
        Observacion Observacion { get; set; }
    }
}
