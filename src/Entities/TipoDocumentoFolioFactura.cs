/*
 * Sales folio kinds as uppercase character codes: cotizacion 'C', factura 'F', devolucion 'D',
 * remision 'R'.
 */
namespace Model.Entities
{
    public enum TipoDocumentoFolioFactura
    {
        cotizacion = 'C',
        factura = 'F',
        devolucion = 'D',
        remision = 'R'
    }
}
