namespace Model.Entities
{
    /// <summary>
    /// One article of the stock-and-cost report.
    /// </summary>
    public class ExistenciasYCostosCodigo : ExistenciasYCostos
    {
    }
}
