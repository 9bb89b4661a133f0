/*
 * Class without members, so its instances hold no data.
 */
namespace Model.Entities
{
    public class RegistroReplicaBriletecProdChanges
    {
    }
}
