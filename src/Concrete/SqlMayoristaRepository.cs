/*
 * Reads and updates wholesaler records (Id, ClaveProveedor, Descripcion, FechaModificacion) in the
 * Mayoristas table through an ISqlConnectionDB. Each public method pairs a private query builder
 * with named parameters. readMayorista maps the reader rows for both getAll and getById, and
 * update writes only ClaveProveedor and Descripcion for the row matched by Id.
 */
using System.Collections.Generic;
using Model.Entities;
using Model.Abstract;
using System.Data.SqlClient;
using System.Data;
using Model.Shared;
using Model.Helpers;

namespace Model.Concrete
{
    public class SqlMayoristaRepository : IMayoristaRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null argument is replaced by a new SqlConnectionDB, so an injected connection is
        /// optional.
        /// </summary>
        public SqlMayoristaRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) connectionSql = new SqlConnectionDB();
            this.connectionSql = connectionSql;
        }

        public IEnumerable<Mayorista> getAll()
        {
            var mayoristas = new List<Mayorista>();
            var query = queryGetAll();

            // No parameters are passed because the query has no placeholders. An empty table gives
            // an empty list.
            connectionSql.query(query, (dataReader) =>
            {
                var mayorista = new Mayorista();
                readMayorista(dataReader, mayorista);
                mayoristas.Add(mayorista);
            }, null);

            return mayoristas;
        }

        /// <summary>
        /// Returns null when no row has the given Id. The callback replaces mayorista on every row,
        /// so if several rows matched, the last one read would be returned.
        /// </summary>
        public Mayorista getById(int mayoristaId)
        {
            Mayorista mayorista = null;
            var query = queryGetById();

            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@Id", mayoristaId));

            connectionSql.query(query, (dataReader) =>
            {
                mayorista = new Mayorista();
                readMayorista(dataReader, mayorista);
            }, parameters);
            return mayorista;
        }

        /// <summary>
        /// Returns true when at least one row changed, and false for an Id with no row. Id only
        /// selects the row, and FechaModificacion is not written.
        /// </summary>
        public bool update(Mayorista mayorista)
        {
            bool updated = false;
            var query = queryUpdate();
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@Id", mayorista.Id));
            parameters.Add(new SqlParameter("@ClaveProveedor", mayorista.ClaveProveedor));
            parameters.Add(new SqlParameter("@Descripcion", mayorista.Descripcion));
            var affectedRows = connectionSql.nonQuery(query, parameters);
            updated = affectedRows >= 1;
            return updated;
        }

        private void readMayorista(IDataReader dataReader, Mayorista mayorista)
        {
            mayorista.Id = dataReader.parseToInt("Id");
            mayorista.ClaveProveedor = dataReader.parseToString("ClaveProveedor");
            mayorista.Descripcion = dataReader.parseToString("Descripcion");
            mayorista.FechaModificacion = dataReader.parseToDate("FechaModificacion");
        }

        private string queryGetById()
        {
            var tabla = FormatTableDatabase.getTableErp("Mayoristas");
            var query = "";
            query += string.Format("SELECT*FROM {0} WHERE Id=@Id", tabla);
            return query;
        }

        private string queryGetAll()
        {
            var tabla = FormatTableDatabase.getTableErp("Mayoristas");
            var query = string.Format("SELECT*FROM {0}", tabla);
            return query;
        }

        private string queryUpdate()
        {
            var tabla = FormatTableDatabase.getTableErp("Mayoristas");
            var query = "";
            query += string.Format("UPDATE {0} SET ", tabla);
            query += "ClaveProveedor=@ClaveProveedor, Descripcion=@Descripcion ";
            query += "WHERE Id=@Id";
            return query;
        }
    }
}
