/*
 * Declares Proveedor lookups: list all, fetch by clave, and check whether a clave exists.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IProveedorRepository
    {
        IEnumerable<Proveedor> getProveedores();
        Proveedor getBy(string clave);
        bool exist(string clave);
    }
}
