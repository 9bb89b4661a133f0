/*
 * Transfer folio directions: Entrada has value 0 and Salida has value 1.
 */
namespace Model.Entities
{
    public enum TipoDocumentoFolioTraspaso
    {
        Entrada,
        Salida
    }
}
