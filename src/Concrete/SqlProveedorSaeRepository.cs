using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    /// <summary>
    /// Suppliers of the SAE table PROV. Keys are compared with leading spaces trimmed on both
    /// sides, since SAE stores them padded on the left.
    /// </summary>
    public class SqlProveedorSaeRepository : SqlProveedorBaseRepository<ProveedorSae>, IProveedorSaeRepository
    {
        public SqlProveedorSaeRepository(ISqlConnectionDB connectionSql = null) : base(connectionSql)
        {
        }

        protected override string getTable()
        {
            return FormatTableDatabase.getTableSae("PROV");
        }

        public bool existClave(string clave)
        {
            return existsClave(clave);
        }

        public bool containsValueInField(string field, string value)
        {
            return existsValueInField(field, value);
        }
    }
}
