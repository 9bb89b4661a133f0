/*
 * Holds one integer Folio, which RegistroHistorial.From turns into text for product records.
 */
namespace Model.Entities
{
    public class FolioProducto
    {
		public int Folio
		{
			get;
			set;
		}
    }
}
