namespace Model.Entities
{
    /// <summary>
    /// Row of the stock-and-cost report: one article (ExistenciasYCostosCodigo) or a department,
    /// area or grand total (ExistenciasYCostosTotalCodigo). The amounts are stock valued at last
    /// cost, average cost and public price; a total row holds the sums of its rows.
    /// </summary>
    public class ExistenciasYCostos
    {
        public string Departamento { get; set; }
        public string Clave { get; set; }
        public string Descripcion { get; set; }
        public float Exist { get; set; }
        public float UltimoCosto { get; set; }
        public float CostoPromedio { get; set; }
        public float Precio1 { get; set; }
        public float Iva { get; set; }
        public float Ieps { get; set; }

        public virtual float ImporteUltimoCosto { get { return Exist * UltimoCosto; } }
        public virtual float ImporteCostoPromedio { get { return Exist * CostoPromedio; } }
        public virtual float ImportePrecio1 { get { return Exist * Precio1; } }
    }
}
