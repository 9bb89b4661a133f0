/*
 * Declares a type with no members, so its instances carry no column values.
 */
namespace Model.Entities
{
    public class CLIE_CLIB
    {
    }
}
