/*
 * Declares inventory access for Inve records: a listing, and a lookup and a stock read by key. It
 * also has separate stock updates for general use, transfers, purchases, remissions and invoices,
 * plus updates of Comp_X_Rec and VTAS_ANL.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IInveRepository
    {
        IEnumerable<Inve> getAll();

        Inve getBy(string cveArt);

        Inve existenciaBy(string clave);

        bool updateExistencia(Inve inve);

        bool updateExistenciaTraspaso(Inve inve);

        bool updateExistenciaCompra(Inve inve);

        bool updateExistenciaRemision(Inve inve);

        bool updateExistenciaFactura(Inve inve);

        bool updateComp_X_Rec(Inve inve);

        bool updateVTAS_ANL(Inve inve);
    }
}
