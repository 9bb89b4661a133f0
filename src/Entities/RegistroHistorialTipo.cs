/*
 * History entry kinds numbered from 1: AltaProducto is 1, OrdenCompra 2, CambioPrecio 3.
 */
namespace Model.Entities
{
    public enum RegistroHistorialTipo
    {
        AltaProducto = 1,
        OrdenCompra,
        CambioPrecio
    }
}
