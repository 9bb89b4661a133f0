namespace Model.Entities
{
    /// <summary>
    /// Filter of the multi-warehouse stock report (see AplicarFiltroInve). Exist is null when
    /// stock is not filtered.
    /// </summary>
    public class FiltroInve
    {
        public bool IsSelectedProducto { get; set; }
        public bool IsSelectedServicio { get; set; }
        public bool IsSelectedKit { get; set; }
        public string Desde { get; set; }
        public string Hasta { get; set; }
        public string Descripcion { get; set; }
        public float? Exist { get; set; }
    }
}
