/*
 * Pairs an integer Clave with string Content, defaulting to zero and empty.
 */
namespace Model.Entities
{
	public class Observacion
	{
		public Observacion()
		{
			Clave = 0;
			Content = "";
		}
		public int Clave{ get; set;}
		public string Content{ get; set; }
	}
}
