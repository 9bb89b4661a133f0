/*
 * Declares listing OPER_TERCERO operations filtered by an integer tipoTercero.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IOPER_TERCERORepository
    {
        IEnumerable<OPER_TERCERO> getOperaciones(int tipoTercero);
    }
}
