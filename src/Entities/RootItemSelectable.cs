using System.Collections.Generic;

namespace Model.Entities
{
    /// <summary>
    /// A filter group ("Lineas", "Proveedores", "Categorias") and its selected items.
    /// </summary>
    public class RootItemSelectable : ItemSelectable
    {
        public List<ItemSelectable> Items { get; set; } = new List<ItemSelectable>();
    }
}
