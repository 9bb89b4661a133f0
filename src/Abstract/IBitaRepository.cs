/*
 * Declares one operation that saves a Bita record and reports success as a bool.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IBitaRepository
    {
        bool save(Bita bita);
    }
}
