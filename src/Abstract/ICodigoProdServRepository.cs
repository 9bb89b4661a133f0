/*
 * Declares reads of CodigoProdServ codes: the full list, an existence check, and a lookup by code.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface ICodigoProdServRepository
    {
        IEnumerable<CodigoProdServ> getCodigos();

        bool exist(string codigo);

        CodigoProdServ getBy(string codigo);
    }
}
