/*
 * Product kinds as character codes: Producto 'P', Servicio 'S', Kit 'K'.
 */
namespace Model.Entities
{
    public enum TipoProducto
    {
        Producto = 'P',
        Servicio = 'S',
        Kit = 'K',
    }
}
