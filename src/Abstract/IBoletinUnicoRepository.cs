/*
 * Declares storage for BoletinUnico bulletins: list all of them or those for one branch number,
 * save one with a server date, check existence by UUID, mark one processed for a branch, and get
 * the last id.
 */
using Model.Entities;
using System;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IBoletinUnicoRepository
    {
        IEnumerable<BoletinUnico> getAll();
        IEnumerable<BoletinUnico> getBySucursal(int numeroSucursal);
        bool save(BoletinUnico boletin, DateTime dateServer);
        bool exist(string UUID);
        bool updateAsProcesado(BoletinUnico boletin, int numeroSucursal);
        int getLastId();
    }
}
