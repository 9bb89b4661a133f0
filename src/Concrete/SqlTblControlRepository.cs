/*
 * Reads and writes six ULT_CVE counters kept in the TBLCONTROL table, each stored in its own row
 * keyed by an ID_TABLA value. getTblControl fetches all six in one SELECT built from scalar
 * subqueries and returns them in a TblControl object. update writes the object's values back
 * through one batch of six parameterized UPDATE statements. Two of the counters are incremented by
 * one when read, so a caller that reads the values and then calls update stores the incremented
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Entities;
using Model.Shared;

namespace Model.Concrete
{
	public class SqlTblControlRepository : ITblControlRepository
	{
		/// <summary>
		/// Shared by getTblControl and update; the constructor fills it with a new SqlConnectionDB
		/// when none is supplied, so it is set after construction.
		/// </summary>
		private ISqlConnectionDB connectionSql = null;

		public SqlTblControlRepository(ISqlConnectionDB connectionSql = null)
		{
			// Si nno se pasa una conexión SQL, se crea
			if(connectionSql == null)
			{
				connectionSql = new SqlConnectionDB();
			}
			this.connectionSql = connectionSql;
		}

		public TblControl getTblControl()
		{
			TblControl tblControl = new TblControl();
			// Query
			string query = getQuerySql();

			// The SELECT has no FROM clause, so it yields exactly one row and this callback runs
			// once; an ID_TABLA key with no row gives NULL for that column.
			Action<IDataReader> readData = (dataReader) => {
				tblControl.UltimoMovimientoKardex = Helpers.MyHelpers.parseToInt(dataReader, "UltimoMovimientoKardex", 0);
				tblControl.UltimoClaveObservacion = Helpers.MyHelpers.parseToString(dataReader, "UltimoClaveObservacion");
				// Read as the stored value plus one: a stored 41 gives 42, and update later writes
				// 42 back. UltimoMovimientoKardex and UltimoFolioKardex are returned as stored.
				tblControl.UltimoDatoMostrador = Helpers.MyHelpers.parseToInt(dataReader, "UltimoDatoMostrador", 0) + 1;
				tblControl.UltimoFolioCveBita = Helpers.MyHelpers.parseToInt(dataReader, "UltimoFolioCveBita", 0) + 1;
				tblControl.UltimoFolioObservacionKardex = Helpers.MyHelpers.parseToString(dataReader, "UltimoFolioObservacionKardex");
				tblControl.UltimoFolioKardex = Helpers.MyHelpers.parseToInt(dataReader, "UltimoFolioKardex", 0);
			};
			// Ejecuta el query
			connectionSql.query(query, readData);
			// Regresa los datos de control
			return tblControl;
		}

		/// <summary>
		/// Every value is sent as a string, with integers converted by ToString and null strings
		/// replaced by empty strings. Returns true when nonQuery reports more than zero affected
		/// rows for the whole batch.
		/// </summary>
		public bool update(TblControl tblControl)
		{
			bool actualiza = false;
			// Query
			string query = queryUpdate(tblControl);
			// Parámetros
			List<IDataParameter> parameters = new List<IDataParameter>();
			parameters.Add(new SqlParameter("@ULT_CVE_44", tblControl.UltimoMovimientoKardex.ToString()));
			parameters.Add(new SqlParameter("@ULT_CVE_56", tblControl.UltimoClaveObservacion ?? ""));
			parameters.Add(new SqlParameter("@ULT_CVE_58", tblControl.UltimoDatoMostrador.ToString()));
			parameters.Add(new SqlParameter("@ULT_CVE_62", tblControl.UltimoFolioCveBita.ToString()));
			parameters.Add(new SqlParameter("@ULT_CVE_55", tblControl.UltimoFolioObservacionKardex ?? ""));
			parameters.Add(new SqlParameter("@ULT_CVE_32", tblControl.UltimoFolioKardex.ToString()));
			// Ejecuta el query
			int registrosActualizados = connectionSql.nonQuery(query, parameters);
			// Regresa si se actualizó algún registro
			actualiza = registrosActualizados > 0;
			return actualiza;
		}

		/// <summary>
		/// Each subquery pairs one ID_TABLA key with the alias that getTblControl reads. The last
		/// line has no trailing comma because it ends the select list.
		/// </summary>
		private string getQuerySql()
		{
			string tableTblControl = FormatTableDatabase.getTableSae("TBLCONTROL");
			// QUERY
			string query = "SELECT ";
			query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '44') as UltimoMovimientoKardex,", tableTblControl);
			query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '56') as UltimoClaveObservacion,", tableTblControl);
			query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '58') as UltimoDatoMostrador,", tableTblControl);
			query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '62') as UltimoFolioCveBita,", tableTblControl);
			query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '55') as UltimoFolioObservacionKardex,", tableTblControl);
			query += string.Format("(SELECT ULT_CVE FROM {0} WHERE ID_TABLA = '32') as UltimoFolioKardex", tableTblControl);
			// Regresa el query
			return query;
		}


		public string queryUpdate(TblControl tblControl)
		{
			string tableTblControl = FormatTableDatabase.getTableSae("TBLCONTROL");
			string query = "";
			query += string.Format("UPDATE {0} SET ULT_CVE=@ULT_CVE_44 WHERE ID_TABLA='44';", tableTblControl);
			query += string.Format("UPDATE {0} SET ULT_CVE=@ULT_CVE_56 WHERE ID_TABLA='56';", tableTblControl);
			query += string.Format("UPDATE {0} SET ULT_CVE=@ULT_CVE_58 WHERE ID_TABLA='58';", tableTblControl);
			query += string.Format("UPDATE {0} SET ULT_CVE=@ULT_CVE_62 WHERE ID_TABLA='62';", tableTblControl);
			query += string.Format("UPDATE {0} SET ULT_CVE=@ULT_CVE_55 WHERE ID_TABLA='55';", tableTblControl);
			query += string.Format("UPDATE {0} SET ULT_CVE=@ULT_CVE_32 WHERE ID_TABLA='32';", tableTblControl);
			return query;
		}
	}
}
