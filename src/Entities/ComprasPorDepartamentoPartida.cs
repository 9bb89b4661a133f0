/*
 * Adds no members; its type alone marks a department row.
 */
namespace Model.Entities
{
    public class ComprasPorDepartamentoPartida : ComprasPorDepartamento
    {
    }
}
