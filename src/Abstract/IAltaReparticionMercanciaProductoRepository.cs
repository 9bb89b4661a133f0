/*
 * Declares float PxR reads and writes keyed by warehouse number and product id, plus a total of
 * PxR for a folio string.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IAltaReparticionMercanciaProductoRepository
    {
        float getCurrentPxR(int numeroAlmacen, int idProductoReparticion);

        bool updatePxr(int numeroAlmacenDestino, int idProductoReparticion, float newPxr);

        float getTotalPxRPorFolio(string folio);
    }
}
