using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    /// <summary>
    /// A product's supplier and supplier category from the SAE table PRVPROD, told apart as
    /// SqlRvuRepository does: a CVE_PROV with a C is the category; one with neither C nor A is the
    /// supplier.
    /// </summary>
    public class SqlProveedorFamiliaRepository : IProveedorFamiliaRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlProveedorFamiliaRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Never null: either key stays "" when the product has no such row. With several rows of
        /// one kind, the first read wins.
        /// </summary>
        public ProveedorFamilia getBy(string claveArt)
        {
            ProveedorFamilia proveedorFamilia = new ProveedorFamilia();
            string table = FormatTableDatabase.getTableSae("PRVPROD");
            string query = string.Format("SELECT CVE_PROV FROM {0} WHERE CVE_ART = @CVE_ART", table);

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CVE_ART", claveArt ?? "")
            };

            connectionSql.query(query, (dataReader) =>
            {
                string claveProv = dataReader.parseToString("CVE_PROV");
                string upper = claveProv.ToUpper();
                if (claveProv.Trim().Length == 0)
                {
                    return;
                }
                if (upper.Contains("C"))
                {
                    if (proveedorFamilia.CatProv.Length == 0) proveedorFamilia.CatProv = claveProv;
                }
                else if (!upper.Contains("A"))
                {
                    if (proveedorFamilia.ClaveProv.Length == 0) proveedorFamilia.ClaveProv = claveProv;
                }
            }, parameters);

            return proveedorFamilia;
        }
    }
}
