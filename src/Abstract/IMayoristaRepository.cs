/*
 * Declares Mayorista access: list all, fetch one by integer id, and update one.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IMayoristaRepository
    {
        IEnumerable<Mayorista> getAll();

        Mayorista getById(int mayoristaId);

        bool update(Mayorista mayorista);
    }
}
