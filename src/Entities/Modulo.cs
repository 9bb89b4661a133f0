namespace Model.Entities
{
    /// <summary>
    /// A module of a dashboard, identified by its numeric tag.
    /// </summary>
    public class Modulo
    {
        public Modulo(string dashboard, string nombre, int tag)
        {
            Dashboard = dashboard;
            Nombre = nombre;
            Tag = tag;
        }
        public string Dashboard { get; set; }
        public string Nombre { get; set; }
        public int Tag { get; set; }
    }
}
