using System;
using System.Collections.Generic;
using Model.Abstract;
using Model.Entities;
using Model.Shared;

namespace Model.Concrete
{
	/// <summary>
	/// Lists all third-party types from the SAE table, each on its own new connection.
	/// </summary>
	public class SqlTIPO_TERCERORepository : ITIPO_TERCERORepository
	{
		public IEnumerable<TIPO_TERCERO> getTipos()
		{
			// Tipos
			List<TIPO_TERCERO> tipos = new List<TIPO_TERCERO>();

			// Query
			string query = querySelect();

			// Función para obtener el registro actual
			Action<System.Data.IDataReader> readData = (dataReader) => {
				TIPO_TERCERO tipo = new TIPO_TERCERO();
				// Rows with an unreadable TIPO get 0 instead of failing.
				tipo.TIPO = Helpers.MyHelpers.parseToInt(dataReader, "TIPO", 0);
				tipo.DESCR = Helpers.MyHelpers.parseToString(dataReader, "DESCR");
				// Agrega el tipo a la lista de tipos
				tipos.Add(tipo);
			};
			
			// Conexión SQL
			SqlConnectionDB sql = new SqlConnectionDB();
			// Ejecuta el query
			sql.query(query, readData);
			// Regresa todos los tipos
			return tipos;
		}

		private string querySelect()
		{
			// Nombre de la tabla SAE
			string tableNameREF = FormatTableDatabase.getTableSae("TIPO_TERCEROS");
			// Query de busqueda
			string query = string.Format("SELECT * FROM {0}", tableNameREF);
			// Regresa el query de busqueda
			return query;
		}
	}
}
