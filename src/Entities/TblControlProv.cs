/*
 * Pairs a table identifier with a key value for supplier control. Both default to zero.
 */
namespace Model.Entities
{
	public class TblControlProv
	{
		public int IdTabla { get; set; }

		public int Clave { get; set; }


	}
}
