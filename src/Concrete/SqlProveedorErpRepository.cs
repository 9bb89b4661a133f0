using Model.Abstract;
using Model.Entities;
using Model.Helpers;

namespace Model.Concrete
{
    /// <summary>
    /// Suppliers of the ERP catalogue CATALOGO_PROVEEDORES, which has the columns of the SAE table
    /// PROV. Keys are compared with leading spaces trimmed on both sides.
    /// </summary>
    public class SqlProveedorErpRepository : SqlProveedorBaseRepository<ProveedorErp>, IProveedorErpRepository
    {
        public SqlProveedorErpRepository(ISqlConnectionDB connectionSql = null) : base(connectionSql)
        {
        }

        protected override string getTable()
        {
            return FormatTableDatabase.getTableErp("CATALOGO_PROVEEDORES");
        }

        public bool isEmpty()
        {
            int count = 0;
            string query = string.Format("SELECT COUNT(*) AS count FROM {0}", getTable());

            connectionSql.query(query, (dataReader) =>
            {
                count = dataReader.parseToInt("count");
            }, null);

            return count == 0;
        }

        /// <summary>
        /// Copies an SAE supplier into the catalogue as it is, key included.
        /// </summary>
        public bool import(ProveedorSae proveedor)
        {
            return insert(proveedor);
        }

        public int lastClaveCliente()
        {
            return lastNumericClave();
        }
    }
}
