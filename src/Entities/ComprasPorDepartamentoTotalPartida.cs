/*
 * Adds no members; its type alone marks an area or grand-total row.
 */
namespace Model.Entities
{
    public class ComprasPorDepartamentoTotalPartida : ComprasPorDepartamento
    {
    }
}
