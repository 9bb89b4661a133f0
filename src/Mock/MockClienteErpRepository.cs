/*
 * In-memory IClienteErpRepository backed by one static list, so every instance and every caller in
 * the process share the same clients until the process ends. Saving and importing append to that
 * list, isEmpty and getClientes read it, and update reports success without touching it.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;

namespace Model.Mock
{
    public class MockClienteErpRepository : IClienteErpRepository
    {
        /// <summary>
        /// This list is public and static, so tests can seed or clear it directly, and its entries
        /// persist from one instance to the next.
        /// </summary>
        public static List<ClienteErp> ListGlobalClientes = new List<ClienteErp>();

        public ClienteErp getClienteByClave(string clave)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ClienteErp> getClientes()
        {
            // Returns the list itself, so callers see later additions and can change it.
            return ListGlobalClientes;
        }

        public int getDiasCredito(string claveCliente)
        {
            throw new NotImplementedException();
        }

        public string getTipoCliente(string clave)
        {
            throw new NotImplementedException();
        }

        public bool import(ClienteSae cliente)
        {
            // Only CLAVE is copied; every other field of the new client keeps its default.
            ClienteErp clienteErp = new ClienteErp();
            clienteErp.CLAVE = cliente.CLAVE;

            ListGlobalClientes.Add(clienteErp);
            return true;
        }

        public bool isEmpty()
        {
            return ListGlobalClientes.Count == 0;
        }

        public bool save(ClienteErp cliente)
        {
            // There is no duplicate check: saving the same client twice stores it twice.
            ListGlobalClientes.Add(cliente);
            return true;
        }

        public IEnumerable<ClienteErp> searchClientesClave(string clave)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ClienteErp> searchClientesNombre(string nombre)
        {
            throw new NotImplementedException();
        }

        public bool update(ClienteErp cliente)
        {
            return true;
        }

        public bool updateSaldo(string claveCliente, float nuevoSaldoCliente)
        {
            throw new NotImplementedException();
        }
    }
}
