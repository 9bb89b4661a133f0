/*
 * Declares a single lookup that returns a Cliente for a key string.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IClienteRepository
    {
        Cliente getCliente(string clave);
    }
}
