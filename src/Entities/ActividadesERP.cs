/*
 * Names three ERP activities, numbered 0 to 2, so a default value reads as Productos.
 */
namespace Model.Entities
{
    public enum ActividadesERP
    {
        Productos,
        OrdenCompra,
        CambioPrecio
    }
}
