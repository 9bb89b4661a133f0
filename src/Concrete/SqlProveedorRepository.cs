using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    /// <summary>
    /// Reads suppliers from the SAE table PROV as the purchase documents use them (key, RFC, name,
    /// credit days). Keys are compared with leading spaces trimmed on both sides.
    /// </summary>
    public class SqlProveedorRepository : SqlClaveSaeRepository, IProveedorRepository
    {
        public SqlProveedorRepository(ISqlConnectionDB connectionSql = null) : base(connectionSql)
        {
        }

        protected override string getTable()
        {
            return FormatTableDatabase.getTableSae("PROV");
        }

        public IEnumerable<Proveedor> getProveedores()
        {
            List<Proveedor> proveedores = new List<Proveedor>();
            string table = getTable();
            string query = string.Format("SELECT CLAVE,RFC,NOMBRE,DIASCRED FROM {0}", table);

            connectionSql.query(query, (dataReader) =>
            {
                Proveedor proveedor = new Proveedor();
                readProveedor(proveedor, dataReader);
                proveedores.Add(proveedor);
            }, null);

            return proveedores;
        }

        /// <summary>
        /// Never null: when no supplier has the key, the empty Proveedor comes back, as the
        /// purchase documents copy its fields without a check.
        /// </summary>
        public Proveedor getBy(string clave)
        {
            Proveedor proveedor = new Proveedor();
            string table = getTable();
            string query = string.Format("SELECT TOP 1 CLAVE,RFC,NOMBRE,DIASCRED FROM {0} WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)", table);

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CLAVE", clave ?? "")
            };

            connectionSql.query(query, (dataReader) =>
            {
                readProveedor(proveedor, dataReader);
            }, parameters);

            return proveedor;
        }

        public bool exist(string clave)
        {
            return existsClave(clave);
        }

        private void readProveedor(Proveedor proveedor, IDataReader dataReader)
        {
            proveedor.Clave = dataReader.parseToString("CLAVE");
            proveedor.Rfc = dataReader.parseToString("RFC");
            proveedor.Nombre = dataReader.parseToString("NOMBRE");
            proveedor.DiasCred = dataReader.parseToInt("DIASCRED");
        }
    }
}
