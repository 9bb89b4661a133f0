/*
 * Declares ProveedorErp storage: list all, credit days by proveedor key, an emptiness check,
 * importing from a ProveedorSae, reading the last integer client key, save and update.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IProveedorErpRepository
    {
        IEnumerable<ProveedorErp> getProveedores();
        int getDiasCredito(string claveProveedor);
        bool isEmpty();
        bool import(ProveedorSae proveedor);
        int lastClaveCliente();
        bool save(ProveedorErp proveedor);
        bool update(ProveedorErp proveedor);
    }
}
