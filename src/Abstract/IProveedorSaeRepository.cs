/*
 * Declares ProveedorSae storage: list all, clave existence, save, update, credit days by clave,
 * and a check of whether a value occurs in a field whose name the caller passes as a string.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IProveedorSaeRepository
    {
        IEnumerable<ProveedorSae> getProveedores();
        bool existClave(string clave);
        bool save(ProveedorSae proveedor);
        bool update(ProveedorSae proveedor);
        bool containsValueInField(string field, string value);
        int getDiasCredito(string clave);
    }
}
