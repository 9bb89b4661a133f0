/*
 * Purchase folio kinds as lowercase character codes: orden 'o', compra 'c', devolucion 'd'.
 */
namespace Model.Entities
{
    public enum TipoDocumentoFolio
    {
        orden = 'o',
        compra = 'c',
        devolucion = 'd'
    }
}
