/*
 * Job position identified only by its Nombre, which is given to the constructor.
 */
namespace Model.Entities
{
    public class Puesto
    {
        public Puesto(string nombre)
        {
            Nombre = nombre;
        }
        public string Nombre { get; set; }
    }
}
