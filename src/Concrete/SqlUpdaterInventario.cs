using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Entities;
using Model.Shared;

namespace Model.Concrete
{
	// Repositorio para la tabla MULT_CVE_ART de el ERP
	public class SqlUpdaterInventario : IUpdaterInventario
	{
		/// <summary>
		/// Each warehouse key maps to its own MULT_CVE_ART table on the linked ERP server.
		/// </summary>
		private ISqlConnectionDB connectionSql;

		public SqlUpdaterInventario(ISqlConnectionDB connectionSql = null)
		{
			// Si nno se pasa una conexión SQL, se crea
			if(connectionSql == null)
			{
				connectionSql = new SqlConnectionDB();
			}
			this.connectionSql = connectionSql;
		}

		// Valida si existe la clave de artículo en la tabla de multialmacén (MULT_CVE_ART)
		public bool exist(RegistroHistorialInve registro, int claveAlmacen)
		{
			// False both when no row exists and when the count column cannot be read.
			bool existeRegistro = false;

			// Nombre de la tabla
			string nameTable = TablasMultialmacen.getTable(claveAlmacen); // Obtiene el nombre de la tabla de Mult_Cve_Art con el alamcen
			// Query
			string query = queryExist(nameTable);
			// Parámetros
			List<IDataParameter> parameters = new List<IDataParameter>();
			parameters.Add(new SqlParameter("@CVE_ART", registro.CVE_ART));
			// Función para poder leer lo que retorna el query
			Action<IDataReader> readData = (dataReader) => {
				// COUNT(*) always returns one row, so this runs exactly once.
				int countReg = Helpers.MyHelpers.parseToInt(dataReader, "Count", 0);
				existeRegistro = countReg >= 1;
			};
			// Ejecuta el query
			connectionSql.query(query, readData, parameters);
			return existeRegistro;
		}

		// Registra la clave de artículo en la tabla de Mult_Cve_Art
		public bool register(RegistroHistorialInve registro, int claveAlmacen)
		{
			bool result = false;

			// Nombre de la tabla
			string nameTable = TablasMultialmacen.getTable(claveAlmacen); // Obtiene el nombre de la tabla de Mult_Cve_Art con el alamcen
			// Query
			string query = queryInsert(nameTable);
			// Parámetros
			List<IDataParameter> parameters = new List<IDataParameter>();
			parameters.Add(new SqlParameter("@CVE_ART", registro.CVE_ART));
			// Ejecuta el query
			int updatedRows = connectionSql.nonQuery(query, parameters);
			result = updatedRows >= 1;
			return result;
		}

		// Actualiza la existencia, costos y fechas del artículo en la tabla de Mult_Cve_Art
		public bool update(RegistroHistorialInve registro, int claveAlmacen)
		{
			// Nombre de la tabla
			string nameTable = TablasMultialmacen.getTable(claveAlmacen); // Obtiene el nombre de la tabla de Mult_Cve_Art con el alamcen
			// Query
			string query = queryUpdate(nameTable);
			// Parámetros
			List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_ART", registro.CVE_ART));
			parameters.Add(new SqlParameter("@EXIST", registro.EXIST));
			parameters.Add(new SqlParameter("@COSTO_PROM", registro.COSTO_PROM));
			parameters.Add(new SqlParameter("@ULT_COSTO", registro.ULT_COSTO));
			// DateTime.MinValue marks an unknown date and is stored as NULL rather than as a real
			// date.
			if(registro.FCH_ULTCOM.Equals(DateTime.MinValue))
			{
				parameters.Add(new SqlParameter("@FCH_ULTCOM", DBNull.Value));
			}
			else
			{
				parameters.Add(new SqlParameter("@FCH_ULTCOM", registro.FCH_ULTCOM));
			}
			if(registro.FCH_ULTVTA.Equals(DateTime.MinValue))
			{
				parameters.Add(new SqlParameter("@FCH_ULTVTA", DBNull.Value));
			}
			else
			{
				parameters.Add(new SqlParameter("@FCH_ULTVTA", registro.FCH_ULTVTA));
			}
			// Ejecuta el query
			int updatedRows = connectionSql.nonQuery(query, parameters);
			// False when the article has no row in that warehouse table yet.
			bool result = updatedRows > 0;
			return result;
		}
		
		private string queryUpdate(string nameTable)
		{
			string query = "";
			string tableName = FormatTableDatabase.getLinkedTableErp(nameTable);
			query += string.Format("UPDATE {0} SET EXIST=@EXIST, COSTO_PROM=@COSTO_PROM,ULT_COSTO=@ULT_COSTO,FCH_ULTCOM=@FCH_ULTCOM,FCH_ULTVTA=@FCH_ULTVTA ", tableName);
			query += "WHERE CVE_ART =@CVE_ART";
			// Mensaje de prueba 
			Console.WriteLine("sql: " + query);
			return query;
		}

		private string queryExist(string nameTable)
		{
			string query = "";
			string tableName = FormatTableDatabase.getLinkedTableErp(nameTable);
			query += string.Format("SELECT COUNT(*) as Count FROM {0} ", tableName);
			query += "WHERE CVE_ART=@CVE_ART";
			// Mensaje de prueba 
			Console.WriteLine("sql: " + query);
			return query;
		}

		private string queryInsert(string nameTable)
		{
			string query = "";
			string tableName = FormatTableDatabase.getLinkedTableErp(nameTable);
			query += string.Format("INSERT INTO {0}(CVE_ART)", tableName);
			query += "VALUES(@CVE_ART)";
			// Mensaje de prueba 
			Console.WriteLine("sql: " + query);
			return query;
		}
	}
}
