/*
 * Replica actions: Insert has value 0 and Update has value 1.
 */
namespace Model.Entities
{
    public enum TipoAccionProvClie
    {
        Insert,
        Update
    }
}
