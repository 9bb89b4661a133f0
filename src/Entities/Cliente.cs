/*
 * Declares Cliente as a type with no members, so instances hold no data.
 */
namespace Model.Entities
{
    public class Cliente
    {
    }
}
