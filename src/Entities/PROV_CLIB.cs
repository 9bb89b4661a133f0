/*
 * Class with no members, so its instances carry no data at all.
 */
namespace Model.Entities
{
    public class PROV_CLIB
    {
    }
}
