/*
 * Has no members, so an instance carries no state.
 */
namespace Model.Entities
{
    public class FiltroFavorito
    {
    }
}
