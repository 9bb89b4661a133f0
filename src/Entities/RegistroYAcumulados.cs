/*
 * Producto section class with no members, so it carries no data.
 */
namespace Model.Entities
{
    public class RegistroYAcumulados
    {
    }
}
