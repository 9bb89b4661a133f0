/*
 * Declares client storage for ClienteSae: lookup by key, a listing, a key existence check, save
 * and update, and the last numeric client key. It also has a matriz lookup by RFC, a check of any
 * field for a value, and a float balance read and write.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IClienteSaeRepository
    {
        ClienteSae getClienteByClave(string clave);

        IEnumerable<ClienteSae> getClientes();

        bool existClave(string clave);

        bool save(ClienteSae cliente);

        bool update(ClienteSae cliente);

        int lastClaveCliente();

        string getMatriz(string rfc);

        bool containsValueInField(string field, string value);

        bool updateSaldo(string claveCliente, float nuevoSaldoCliente);

        float getSaldo(string claveCliente);
    }
}
