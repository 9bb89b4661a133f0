/*
 * Holds a third-party type as a numeric code with a description, both starting at zero and empty.
 */
namespace Model.Entities
{
	public class TIPO_TERCERO
	{
		public TIPO_TERCERO () {
			TIPO = 0;
			DESCR = "";
		}
		public int TIPO {get;set;}
		public string DESCR { get;set;}
	}
}
