/*
 * Affectation states stored as character codes: Terminada is 'T', value 84, and Parcial is 'P',
 * value 80.
 */
namespace Model.Entities
{
    public enum TipoAfectacionEnlazado
    {
        Terminada = 'T',
        Parcial = 'P',
        /// <summary>
        /// T and P share those values, so Enum.ToString on 84 may return either Terminada or T.
        /// </summary>
        T = Terminada, P = Parcial
    }
}
