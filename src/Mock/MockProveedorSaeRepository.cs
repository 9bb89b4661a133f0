/*
 * In-memory IProveedorSaeRepository over a static list shared by all instances; save appends,
 * getProveedores returns the live list, and update reports success without changes.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Mock
{
    public class MockProveedorSaeRepository : IProveedorSaeRepository
    {
        public static List<ProveedorSae> ListGlobalProveedores = new List<ProveedorSae>();

        public bool containsValueInField(string field, string value)
        {
            // Only NOMBRE is checked, with exact case-sensitive equality, whatever field names.
            var list = ListGlobalProveedores.Where(r => r.NOMBRE == value);
            return list.Count() >= 1;
        }

        public int getDiasCredito(string clave)
        {
            // Zero credit days for any key.
            var credito = 0;
            return credito;
        }
            

        public bool existClave(string clave)
        { throw new NotImplementedException();
        }

        public IEnumerable<ProveedorSae> getProveedores()
        {
            return ListGlobalProveedores;
        }


        public bool save(ProveedorSae proveedor)
        {
            // There is no duplicate check, so the same supplier can be stored twice.
            ListGlobalProveedores.Add(proveedor);
            return true;
        }

        public bool update(ProveedorSae proveedor)
        {
            return true;
        }
    }
}
