/*
 * Item with one Description; RootItemSelectable adds a list of child items.
 */
namespace Model.Entities
{
    public class ItemSelectable
    {
        public string Description { get; set; }
    }
}
