/*
 * Manages supplier categories in the ERP table CPROV01: it checks whether a key exists, looks one
 * up, lists all, and inserts, updates or deletes a category. Each method opens its own
 * SqlConnectionDB. Key comparisons apply LTRIM to the stored CVE_CAT, so a stored key with leading
 * spaces still matches. Save, Update and Delete share getParameters, which trims the supplied key
 * on both sides before it is bound.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlCategoriaProveedorRepository : ICategoriaProveedorRepository
    {
        public bool exist(string categoria)
        {
            bool exist = false;
            string sql = queryExist();

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@Categoria", categoria ?? string.Empty));

            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();
            // The COUNT query yields a single row whose "count" column decides the result. A null
            // categoria is searched as an empty string.
            sqlConnectionDB.query(sql, (dataReader) => {
                int count = MyHelpers.parseToInt(dataReader, "count");
                exist = count >= 1;
            }, parameters);


            return exist;
        }

        public CategoriaProveedor getBy(string categoria)
        {
            CategoriaProveedor categoriaProv = null;
            string sql = querySearch();

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@Categoria", categoria ?? string.Empty));

            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();
            // querySearch limits the result to TOP 1, so at most one object is built. Null is
            // returned when no row matches.
            sqlConnectionDB.query(sql, (dataReader) => {
                categoriaProv = new CategoriaProveedor();
                categoriaProv.Clave = MyHelpers.parseToString(dataReader, "CVE_CAT");
                categoriaProv.Descripcion = MyHelpers.parseToString(dataReader, "DESC_CAT");
            }, parameters);


            return categoriaProv;
        }

        public IEnumerable<CategoriaProveedor> getCategorias()
        {
            List<CategoriaProveedor> categorias = new List<CategoriaProveedor>();

            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();
            string sql = getQuery();

            // getQuery also selects Id, but only CVE_CAT and DESC_CAT are copied into each
            // CategoriaProveedor.
            sqlConnectionDB.query(sql, (dataReader) => {
                CategoriaProveedor categoria = new CategoriaProveedor();
                categoria.Clave = MyHelpers.parseToString(dataReader, "CVE_CAT");
                categoria.Descripcion = MyHelpers.parseToString(dataReader, "DESC_CAT");
                categorias.Add(categoria);
            }, null);

            return categorias;
        }

        public bool Save(CategoriaProveedor categoria)
        {
            string table = FormatTableDatabase.getTableErp("CPROV01");
            string sql = string.Format(@"INSERT INTO {0}(CVE_CAT,DESC_CAT) VALUES(@Clave,@Descripcion)", table);
            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();
            // The key goes through getParameters, so it is stored trimmed; for example "  A1 " is
            // inserted as "A1". Returns true when at least one row was inserted.
            return sqlConnectionDB.nonQuery(sql, getParameters(categoria)) > 0;
        }

        /// <summary>
        /// The category is found by its key (CVE_CAT); only the description changes.
        /// </summary>
        public bool Update(CategoriaProveedor categoria)
        {
            string table = FormatTableDatabase.getTableErp("CPROV01");
            string sql = string.Format(@"UPDATE {0} SET DESC_CAT=@Descripcion WHERE LTRIM(CVE_CAT)=@Clave", table);
            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();
            // Returns false when no stored key matches after left-trimming.
            return sqlConnectionDB.nonQuery(sql, getParameters(categoria)) > 0;
        }

        public bool Delete(CategoriaProveedor categoria)
        {
            string table = FormatTableDatabase.getTableErp("CPROV01");
            // Removes every row whose left-trimmed key equals the trimmed key and reports true if
            // any row was deleted.
            string sql = string.Format(@"DELETE FROM {0} WHERE LTRIM(CVE_CAT)=@Clave", table);
            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();
            return sqlConnectionDB.nonQuery(sql, getParameters(categoria)) > 0;
        }

        /// <summary>
        /// Null keys become an empty string before trimming. A null description becomes DBNull, so
        /// the column is written as SQL NULL.
        /// </summary>
        private List<IDataParameter> getParameters(CategoriaProveedor categoria)
        {
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@Clave", (categoria.Clave ?? string.Empty).Trim()));
            parameters.Add(new SqlParameter("@Descripcion", categoria.Descripcion ?? (object)System.DBNull.Value));
            return parameters;
        }

        private string getQuery()
        {
            string cprov01 = FormatTableDatabase.getTableErp("CPROV01");
            string sql = string.Format(@"SELECT Id,CVE_CAT,DESC_CAT FROM {0}", cprov01);
            return sql;
        }

        private string queryExist()
        {
            string table = FormatTableDatabase.getTableErp("CPROV01");
            // The alias "count" must stay in step with the column name read in exist.
            string sql = string.Format(@"SELECT COUNT(*) AS count FROM {0} WHERE LTRIM(CVE_CAT)=@Categoria", table);
            return sql;
        }

        private string querySearch()
        {
            string table = FormatTableDatabase.getTableErp("CPROV01");
            string sql = string.Format(@"SELECT top 1 * FROM {0} WHERE LTRIM(CVE_CAT)=@Categoria", table);
            return sql;
        }
    }
}
