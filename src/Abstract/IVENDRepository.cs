/*
 * Declares listing VEND records and fetching one by string clave.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IVENDRepository
    {
        IEnumerable<VEND> getAll();
        VEND getByClave(string clave);
    }
}
