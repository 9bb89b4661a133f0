/*
 * Inserts and updates rows of the ERP's TIPO_ORDEN table. save inserts a full row, while
 * updateStatus sets ESTATUS to a given value and cancel sets it to 'CANCELADA', both finding rows
 * by ORDEN_SAE. Each public method builds its query through a private helper and runs it with
 * nonQuery on the injected or default connection. Success means at least one affected row, and any
 * exception is written to the console and returned as false.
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
	public class SqlTipoOrdenRepository : ITipoOrdenRepository
	{
		private ISqlConnectionDB connectionSql;

		public SqlTipoOrdenRepository(ISqlConnectionDB connectionSql = null)
		{
			// Si nno se pasa una conexión SQL, se crea
			if(connectionSql == null)
			{
				connectionSql = new SqlConnectionDB();
			}
			this.connectionSql = connectionSql;
		}

		/// <summary>
		/// OrdenSae is trimmed before binding and the query applies LTRIM to both sides, so leading
		/// spaces in the stored value do not prevent a match. A null OrdenSae throws inside the try
		/// and yields false.
		/// </summary>
		public bool updateStatus(TipoOrden tipoOrden)
		{
			bool result = true;
			try
			{
				// Query
				string query = queryUpdateStatus();
				// Parámetros
				List<IDataParameter> pameters = new List<IDataParameter>();
				pameters.Add(new SqlParameter("@ORDEN_SAE", tipoOrden.OrdenSae.Trim()));
				pameters.Add(new SqlParameter("@ESTATUS", tipoOrden.Estatus));
				// Ejecuta el query
				int affectedRows = connectionSql.nonQuery(query, pameters);
				// Every row sharing the ORDEN_SAE is updated, and the result is still true.
				result = affectedRows >= 1;
			}
			catch(Exception exception)
			{
				result = false;
				Console.WriteLine(string.Format("Error: {0}", exception));
			}
			return result;
		}


		/// <summary>
		/// Uses the same matching rule as updateStatus; a row that is already cancelled is written
		/// again and still counts as affected.
		/// </summary>
		public bool cancel(TipoOrden tipoOrden)
		{
			bool result = true;
			try
			{
				// Query
				string query = queryCancel();
				// Parámetros
				List<IDataParameter> pameters = new List<IDataParameter>();
				pameters.Add(new SqlParameter("@ORDEN_SAE", tipoOrden.OrdenSae.Trim()));
				// Ejecuta el query
				int affectedRows = connectionSql.nonQuery(query, pameters);
				result = affectedRows >= 1;
			}
			catch(Exception exception)
			{
				result = false;
				Console.WriteLine(string.Format("Error: {0}", exception));
			}
			return result;
		}

		public bool save(TipoOrden tipoOrden)
		{
			bool result = true;
			try
			{
				// Query
				string query = querySave();
				// Parámetros
				List<IDataParameter> pameters = new List<IDataParameter>();
				// Unlike updateStatus and cancel, save binds OrdenSae without trimming it.
				pameters.Add(new SqlParameter("@ORDEN_SAE", tipoOrden.OrdenSae));
				pameters.Add(new SqlParameter("@USUARIO", tipoOrden.Usuario));
				pameters.Add(new SqlParameter("@TIPO_ORDEN", tipoOrden.Tipo_Orden));
				pameters.Add(new SqlParameter("@REFERENCIA_ORDEN", tipoOrden.ReferenciaOrden));
				// The date is sent as text from ToShortDateString, whose format follows the
				// current culture, and the database converts that text.
				pameters.Add(new SqlParameter("@FECHA_ORDEN", tipoOrden.FechaOrden.ToShortDateString()));
				pameters.Add(new SqlParameter("@REF_PORTAL", tipoOrden.ReferenciaPortal));
				pameters.Add(new SqlParameter("@ESTATUS", tipoOrden.Estatus));
				// A BackOrder without a value is stored as NULL.
				pameters.Add(new SqlParameter("@BACKORDER", (tipoOrden.BackOrder.HasValue) ? tipoOrden.BackOrder.Value : (object)DBNull.Value));
				pameters.Add(new SqlParameter("@TIPO_PEDIDO", tipoOrden.Tipo_Pedido));
				// Ejecuta el query
				int affectedRows = connectionSql.nonQuery(query, pameters);
				result = affectedRows >= 1;
			}
			catch(Exception exception)
			{
				result = false;
				Console.WriteLine(string.Format("Error: {0}", exception));
			}
			return result;
		}

		private string querySave()
		{
			string tableTipoOrden = FormatTableDatabase.getTableErp("TIPO_ORDEN");
			// Query
			string query = "";
			query += string.Format("INSERT INTO {0}", tableTipoOrden);
			query += "(ORDEN_SAE,USUARIO,TIPO_ORDEN,REFERENCIA_ORDEN,FECHA_ORDEN,REF_PORTAL,ESTATUS,BACKORDER,TIPO_PEDIDO) ";
			query += "VALUES(@ORDEN_SAE,@USUARIO,@TIPO_ORDEN,@REFERENCIA_ORDEN,@FECHA_ORDEN,@REF_PORTAL,@ESTATUS,@BACKORDER,@TIPO_PEDIDO)";
			return query;
		}

		private string queryCancel()
		{
			string tableTipoOrden = FormatTableDatabase.getTableErp("TIPO_ORDEN");
			// Query
			string query = "";
			query += string.Format("UPDATE {0} ", tableTipoOrden);
			query += "SET ESTATUS='CANCELADA' ";
			query += "WHERE LTRIM(ORDEN_SAE)=LTRIM(@ORDEN_SAE)";
			return query;
		}

		private string queryUpdateStatus()
		{
			string tableTipoOrden = FormatTableDatabase.getTableErp("TIPO_ORDEN");
			// Query
			string query = "";
			query += string.Format("UPDATE {0} ", tableTipoOrden);
			query += "SET ESTATUS=@ESTATUS ";
			query += "WHERE LTRIM(ORDEN_SAE)=LTRIM(@ORDEN_SAE)";
			return query;
		}
	}
}
