/*
 * In-memory IProveedorErpRepository over a static list shared by all instances; save and import
 * append, getProveedores returns the live list, and update reports success without changes.
 */
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;

namespace Model.Mock
{
    public class MockProveedorErpRepository : IProveedorErpRepository
    {
        public static List<ProveedorErp> ListGlobalProveedores = new List<ProveedorErp>();

        /// <summary>
        /// Zero credit days for any supplier key.
        /// </summary>
        public int getDiasCredito(string claveProveedor)
        {
            return 0;
        }

        public IEnumerable<ProveedorErp> getProveedores()
        {
            return ListGlobalProveedores;
        }

        /// <summary>
        /// Adds a new ProveedorErp with default values; no field of proveedor is copied.
        /// </summary>
        public bool import(ProveedorSae proveedor)
        {
            ProveedorErp proveedorErp = new ProveedorErp();
            ListGlobalProveedores.Add(proveedorErp);
            return true;
        }

        public bool isEmpty()
        {
            return ListGlobalProveedores.Count == 0;
        }

        public int lastClaveCliente()
        {
            // Returns 13 whatever the list holds.
            return 13;
        }

        public bool save(ProveedorErp proveedor)
        {
            ListGlobalProveedores.Add(proveedor);
            return true;
        }

        public bool update(ProveedorErp proveedor)
        {
            return true;
        }
    }
}
