namespace Model.Entities
{
    /// <summary>
    /// A costing method and its one-letter code, e.g. "Promedio" / "P".
    /// </summary>
    public class Costeo
    {
        public Costeo(string descripcion, string clave)
        {
            Descripcion = descripcion;
            Clave = clave;
        }
        public string Descripcion { get; set; }
        public string Clave { get; set; }
    }
}
