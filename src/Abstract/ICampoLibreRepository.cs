/*
 * Declares two saves of a CampoLibre record: a general one and one as a purchase.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface ICampoLibreRepository
    {
        bool saveAsCompra(CampoLibre campoLibre);

        bool save(CampoLibre campoLibre);
    }
}
