/*
 * Declares catalog access for CategoriaProveedor: a listing, an existence check and a lookup by
 * category string, and Save, Update and Delete, each returning a bool.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface ICategoriaProveedorRepository
    {
        IEnumerable<CategoriaProveedor> getCategorias();

        bool exist(string categoria);

        CategoriaProveedor getBy(string categoria);

        bool Save(CategoriaProveedor categoria);

        bool Update(CategoriaProveedor categoria);

        bool Delete(CategoriaProveedor categoria);
    }
}
