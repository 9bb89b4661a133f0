/*
 * An empty entity type: it declares no members and holds no state.
 */
namespace Model.Entities
{
    public class Session
    {
    }
}
