namespace Model.Entities
{
    /// <summary>
    /// Row of the purchases-by-department report: a department row (ComprasPorDepartamentoPartida)
    /// or an area / grand total row (ComprasPorDepartamentoTotalPartida).
    /// </summary>
    public class ComprasPorDepartamento
    {
        public string Departamento { get; set; }
        public string Descripcion { get; set; }
        public float Importe { get; set; }
        public float Descuento { get; set; }
        public float Devolucion { get; set; }
    }
}
