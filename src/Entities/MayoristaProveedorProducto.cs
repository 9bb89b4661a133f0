namespace Model.Entities
{
    /// <summary>
    /// A product of a wholesaler's supplier list (ERP table MayoristaProveedorProductos): list
    /// price, six cascading discounts in percent, standard units and the supplier's own key.
    /// </summary>
    public class MayoristaProveedorProducto
    {
        public int Id { get; set; }
        public int MayoristaId { get; set; }
        public string CveArt { get; set; }
        public float PrecioLista { get; set; }
        public float Descuento1 { get; set; }
        public float Descuento2 { get; set; }
        public float Descuento3 { get; set; }
        public float Descuento4 { get; set; }
        public float Descuento5 { get; set; }
        public float Descuento6 { get; set; }
        public string UnidadesEstandar { get; set; }
        public string CLVPRV { get; set; }
    }
}
