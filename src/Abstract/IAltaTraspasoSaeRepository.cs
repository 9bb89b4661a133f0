/*
 * Declares storage for AltaTraspasoSae transfers: a listing, conciliations, a date-range query for
 * one destination warehouse, and partidas by numeric id. It also has save, update and cancel, each
 * returning a bool, plus a count and an existence check by UUID and folio.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Abstract
{
    public interface IAltaTraspasoSaeRepository
    {
        IEnumerable<AltaTraspasoSae> getAll();

        IEnumerable<AltaTraspasoSae> getConciliaciones();

        IEnumerable<AltaTraspasoSae> getByDateRange(int almacenDestino, DateTime from, DateTime to);

        IEnumerable<AltaTraspasoSae_Partida> getPartidas(int id);

        bool save(AltaTraspasoSae traspaso);

        bool update(AltaTraspasoSae traspaso);

        bool updateAsCancel(AltaTraspasoSae traspaso);

        int count();

        bool exist(string uUID, string folioDocumento);
    }
}
