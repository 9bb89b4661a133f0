/*
 * Stores and reads the product price rows for each wholesaler: each row ties a MayoristaId to an
 * article key (CVE_ART), a list price, six discount values, a standard unit and a CLVPRV value.
 * Every public method gets its SQL text from a private query builder, binds parameters by name,
 * and runs it through the shared ISqlConnectionDB. A write runs as a non-query that reports
 * affected rows, and a read runs as a reader callback that maps each row with readProducto. All
 * three statements take their table name from FormatTableDatabase.getTableErp with the same key,
 * so deleteAllBy, getProductosBy and save act on the same rows.
 */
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
    public class SqlMayoristaProveedorProductoRepository : IMayoristaProveedorProductoRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// When no connection is passed, a new SqlConnectionDB is created, so the parameterless
        /// form uses the default connection while callers or tests can inject another
        /// ISqlConnectionDB.
        /// </summary>
        public SqlMayoristaProveedorProductoRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) connectionSql = new SqlConnectionDB();
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Removes every product row of the wholesaler in one statement. Returns true when at least
        /// one row was deleted, so a wholesaler with no rows gives false even though nothing
        /// failed. Database errors are not caught here, unlike in save.
        /// </summary>
        public bool deleteAllBy(int mayoristaId)
        {
            bool deleted = false;
            var query = getQueryDeleteBy();
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@MayoristaId", mayoristaId));
            var affectedRows = connectionSql.nonQuery(query, parameters);
            deleted = (affectedRows >= 1);
            return deleted;
        }

        /// <summary>
        /// Returns the wholesaler's products in reader order. The list is empty, not null, when no
        /// row matches.
        /// </summary>
        public IEnumerable<MayoristaProveedorProducto> getProductosBy(int mayoristaId)
        {
            var productos = new List<MayoristaProveedorProducto>();
            var query = getQueryProductosBy();

            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@MayoristaId", mayoristaId));

            connectionSql.query(query, (dataReader) =>
            {
                var producto = new MayoristaProveedorProducto();
                readProducto(producto, dataReader);
                productos.Add(producto);
            }, parameters);
            
            return productos;
        }

        /// <summary>
        /// Inserts one row and treats at least one affected row as success. Any exception is
        /// caught, written to the console and turned into false, so callers get no error details.
        /// This includes a null producto, whose properties are read inside the try.
        /// </summary>
        public bool save(MayoristaProveedorProducto producto)
        {
            bool saved = true;
            try
            {
                var query = querySave();
                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@MayoristaId", producto.MayoristaId));
                parameters.Add(new SqlParameter("@CVE_ART", producto.CveArt));
                parameters.Add(new SqlParameter("@PrecioLista", producto.PrecioLista));
                parameters.Add(new SqlParameter("@Descuento1", producto.Descuento1));
                parameters.Add(new SqlParameter("@Descuento2", producto.Descuento2));
                parameters.Add(new SqlParameter("@Descuento3", producto.Descuento3));
                parameters.Add(new SqlParameter("@Descuento4", producto.Descuento4));
                parameters.Add(new SqlParameter("@Descuento5", producto.Descuento5));
                parameters.Add(new SqlParameter("@Descuento6", producto.Descuento6));
                // The entity property UnidadesEstandar maps to the column and parameter named
                // UnidadEstandar, both here and in readProducto.
                parameters.Add(new SqlParameter("@UnidadEstandar", producto.UnidadesEstandar));
                parameters.Add(new SqlParameter("@CLVPRV", producto.CLVPRV));
                var affectedRows = connectionSql.nonQuery(query, parameters);
                saved = (affectedRows >= 1);
            }
            catch (Exception exp)
            {
                saved = false;
                Console.WriteLine(string.Format("Error: {0}", exp));
            }
            
            return saved;
        }

        /// <summary>
        /// Copies one reader row onto producto with the parseTo helpers, by column name. These
        /// names must match the columns written by querySave for a saved row to read back into the
        /// same fields.
        /// </summary>
        private void readProducto(MayoristaProveedorProducto producto, IDataReader dataReader)
        {
            producto.Id = dataReader.parseToInt("Id");
            producto.MayoristaId = dataReader.parseToInt("MayoristaId");
            producto.CveArt = dataReader.parseToString("CVE_ART");
            producto.PrecioLista = dataReader.parseToFloat("PrecioLista");
            producto.Descuento1 = dataReader.parseToFloat("Descuento1");
            producto.Descuento2 = dataReader.parseToFloat("Descuento2");
            producto.Descuento3 = dataReader.parseToFloat("Descuento3");
            producto.Descuento4 = dataReader.parseToFloat("Descuento4");
            producto.Descuento5 = dataReader.parseToFloat("Descuento5");
            producto.Descuento6 = dataReader.parseToFloat("Descuento6");
            producto.UnidadesEstandar = dataReader.parseToString("UnidadEstandar");
            producto.CLVPRV = dataReader.parseToString("CLVPRV");
        }

        private string getQueryProductosBy()
        {
            var query = "";
            var tablaProductosSql = FormatTableDatabase.getTableErp("MayoristaProveedorProductos");
            query += string.Format("SELECT*FROM {0} WHERE MayoristaId=@MayoristaId", tablaProductosSql);

            // The query text is also written to the console each time the products are fetched.
            Console.WriteLine(query);

            return query;
        }

        private string getQueryDeleteBy()
        {
            var query = "";
            var tablaProductos = FormatTableDatabase.getTableErp("MayoristaProveedorProductos");
            query += string.Format("DELETE FROM {0} WHERE MayoristaId=@MayoristaId", tablaProductos);
            return query;
        }

        private string querySave()
        {
            var tableProducts = FormatTableDatabase.getTableErp("MayoristaProveedorProductos");
            var query = "";
            // Id is not listed, so the database supplies it. Every other column that readProducto
            // reads is bound here.
            query += string.Format("INSERT INTO {0}(MayoristaId,CVE_ART,PrecioLista, Descuento1, Descuento2, Descuento3, Descuento4, Descuento5, Descuento6, UnidadEstandar,CLVPRV) VALUES (@MayoristaId, @CVE_ART, @PrecioLista, @Descuento1, @Descuento2, @Descuento3, @Descuento4, @Descuento5, @Descuento6, @UnidadEstandar,@CLVPRV)", tableProducts);
            return query;
        }

    }
}
