/*
 * In-memory IClienteSaeRepository over a static list shared by all instances; saves append to it,
 * lookups scan it, and getMatriz, lastClaveCliente and getSaldo return fixed or echoed values.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Mock
{
    public class MockClienteSaeRepository : IClienteSaeRepository
    {
        public static List<ClienteSae> ListGlobalClientes = new List<ClienteSae>();

        public IEnumerable<ClienteSae> getClientes()
        {
           return ListGlobalClientes;
        }

        public string getMatriz(string rfc)
        {
            // Echoes the rfc unchanged.
            return rfc;
        }

        public bool existClave(string clave)
        {
            // Trims the stored CLAVE but not the argument, and compares case-sensitively: a stored
            // " 12" matches "12", but an argument of " 12" matches nothing.
            var list = ListGlobalClientes.Where(c => c.CLAVE.Trim().Equals(clave));
            return list.Count() >= 1;
        }

        public int lastClaveCliente()
        {
            // Returns 13 whatever the list holds.
            return 13;
        }

        public bool containsValueInField(string field, string value)
        {
            // Only NOMBRE is compared, with exact equality, whatever field names.
            var list = ListGlobalClientes.Where(r => r.NOMBRE == value);
            return list.Count() >= 1;
        }


        public bool save(ClienteSae cliente)
        {
            ListGlobalClientes.Add(cliente);
            return true;
        }

        public bool update(ClienteSae cliente)
        {
            return true;
        }

        public ClienteSae getClienteByClave(string clave)
        {
            throw new NotImplementedException();
        }

        public bool updateSaldo(string claveCliente, float nuevoSaldoCliente)
        {
            throw new NotImplementedException();
        }


        public float getSaldo(string claveCliente)
        {
            // Returns 13 for any client key.
            return 13;
        }

    }
}
