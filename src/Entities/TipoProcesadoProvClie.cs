/*
 * Processed flag with Si as 0, so a default value reads as Si, not No.
 */
namespace Model.Entities
{
    public enum TipoProcesadoProvClie
    {
        Si,
        No
    }
}
