/*
 * Declares storage of FiltroFavorito entries: list all, save one and remove one, with both writes
 * returning a bool.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IFiltroFavoritoRepository
    {
        IEnumerable<FiltroFavorito> getAll();

        bool save(FiltroFavorito filtro);

        bool remove(FiltroFavorito filtro);
    }
}
