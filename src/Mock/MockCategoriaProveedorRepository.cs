/*
 * Keeps supplier categories in a list owned by the instance, seeded by the constructor with four
 * entries keyed CVE01 to CVE04. Save appends to that list and Delete removes from it.
 * getCategorias returns the list itself rather than a copy, so callers see those changes and can
 * also change the list through it.
 */
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Model.Mock
{
    public class MockCategoriaProveedorRepository : ICategoriaProveedorRepository
    {
        List<CategoriaProveedor> categorias;

        public MockCategoriaProveedorRepository()
        {
            categorias = new List<CategoriaProveedor>();
            categorias.Add(new CategoriaProveedor() { Descripcion = "Descripcion01", Clave = "CVE01"});
            categorias.Add(new CategoriaProveedor() { Descripcion = "Descripcion02", Clave = "CVE02" });
            categorias.Add(new CategoriaProveedor() { Descripcion = "Descripcion03", Clave = "CVE03" });
            categorias.Add(new CategoriaProveedor() { Descripcion = "Descripcion04", Clave = "CVE04" });
        }

        public bool Delete(CategoriaProveedor categoria)
        {
            // List.Remove matches by Equals and drops only the first match; true is returned
            // whether or not anything was removed.
            categorias.Remove(categoria);
            return true;
        }

        public IEnumerable<CategoriaProveedor> getCategorias()
        {
            return categorias;
        }

        public bool Save(CategoriaProveedor categoria)
        {
            // There is no duplicate check, so saving a category twice leaves it in the list twice.
            categorias.Add(categoria);
            return true;
        }

        public bool Update(CategoriaProveedor categoria)
        {
            return true;
        }

        public CategoriaProveedor getById(string id)
        {
            var cat = categorias.FirstOrDefault();
            return cat;
        }

        public bool exist(string categoria)
        {
            return false;
        }

        public CategoriaProveedor getBy(string categoria)
        {
            return null;
        }
    }
}
