/*
 * Empty class with no properties or methods, so its instances hold no data.
 */
namespace Model.Entities
{
    public class FolioTraspaso
    {
    }
}
