/*
 * Declares client storage for ClienteErp: credit days and client type by key, an emptiness check,
 * import from a ClienteSae, a listing, and a search by name or by key. It also has a lookup by
 * key, save, update, and a balance update that takes the new balance as a float.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IClienteErpRepository
    {
        int getDiasCredito(string claveCliente);

        bool isEmpty();

        bool import(ClienteSae cliente);

        IEnumerable<ClienteErp> getClientes();

        IEnumerable<ClienteErp> searchClientesNombre(string nombre);

        IEnumerable<ClienteErp> searchClientesClave(string clave);

        ClienteErp getClienteByClave(string clave);

        bool save(ClienteErp cliente);

        bool update(ClienteErp cliente);

        bool updateSaldo(string claveCliente, float nuevoSaldoCliente);

        string getTipoCliente(string clave);
    }
}
