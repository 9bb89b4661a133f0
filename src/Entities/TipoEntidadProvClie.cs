/*
 * Replica entity kinds: Cliente has value 0 and Proveedor has value 1.
 */
namespace Model.Entities
{
    public enum TipoEntidadProvClie
    {
        Cliente,
        Proveedor
    }
}
