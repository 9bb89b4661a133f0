/*
 * Groups a database name, a user and a password as three plain strings.
 */
namespace Model.Entities
{
    public class Porys
    {
        public string BaseDeDatos { get; set; }
        public string Usuario { get; set; }
        public string Password { get; set; }
    }
}
