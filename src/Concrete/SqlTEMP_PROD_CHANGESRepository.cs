/*
 * Reads product-change rows from the TEMP_PROD_CHANGES table, either every row dated within one
 * day or a single row by ID. Both public methods build their SELECT text and pass
 * SqlConnectionDB.query a callback that runs once per returned row. That callback hands the reader
 * to readTempProd, which copies the columns into a TEMP_PROD_CHANGES object. readTempProd then
 * calls obtenerTotal, which looks up the row's tax scheme through SqlEsquemaRepository to fill
 * PrecioConImpuestos, so every row read also costs one scheme lookup.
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
	// Repositorio para la tabla TEMP_PROD_CHANGES
	public class SqlTEMP_PROD_CHANGESRepository : ITEMP_PROD_CHANGESRepository
	{
		// Obtener todos los registro de esta tabla temporal
		public IEnumerable<TEMP_PROD_CHANGES> getTempProdByDate(DateTime from)
		{
			// Registros temporales
			List<TEMP_PROD_CHANGES> tempProds = new List<TEMP_PROD_CHANGES>();

			// Query
			string query = querySelectByDate(from);

			// Runs once per returned row and builds a new object each time, so the list holds
			// separate entries; with no matching rows the method returns an empty list, not null.
			Action<System.Data.IDataReader> readData = (dataReader) => {
				TEMP_PROD_CHANGES tempProd = new TEMP_PROD_CHANGES();
				readTempProd(tempProd, dataReader);
				// Agrega el temp_prod_change a la lista de temp_prod_changes
				tempProds.Add(tempProd);
			};

			// Conexión SQL
			SqlConnectionDB sql = new SqlConnectionDB();
			// Ejecuta el query
			sql.query(query, readData);
			// Regresa todos los temp_prod_changes
			return tempProds;
		}

		// Obtener registro de temp
		public TEMP_PROD_CHANGES getTempProd(string id)
		{
			// Stays null unless the query returns a row, so callers get null for an ID that is not
			// found.
			TEMP_PROD_CHANGES tempProd = null;

			// Query
			string query = querySelectBy(id);
			// Parámetros
			List<IDataParameter> parameters = new List<IDataParameter>();
			// A null id is sent as DBNull.Value so the parameter still carries a value.
			parameters.Add(new SqlParameter("@ID", (object)id ?? DBNull.Value));

			Action<System.Data.IDataReader> readData = (dataReader) => {
				tempProd = new TEMP_PROD_CHANGES();
				readTempProd(tempProd, dataReader);
			};
			// Conexión SQL
			SqlConnectionDB sql = new SqlConnectionDB();
			// Ejecuta el query
			sql.query(query, readData, parameters);
			
			// Regresa el temp_prod_change encontrado
			return tempProd;
		}
		
		/// <summary>
		/// Copies each mapped column of the current reader row into tempProd; the numeric columns
		/// pass 0 to the helpers as their fallback value.
		/// </summary>
		private void readTempProd(TEMP_PROD_CHANGES tempProd, System.Data.IDataReader dataReader)
		{
			// Obtiene los datos
			tempProd.ID = Helpers.MyHelpers.parseToString(dataReader, "ID");
			tempProd.FOLIO = Helpers.MyHelpers.parseToString(dataReader, "FOLIO");
			tempProd.DATE = Helpers.MyHelpers.parseToDate(dataReader, "DATE");
			tempProd.PRODUCTID = Helpers.MyHelpers.parseToString(dataReader, "PRODUCTID");
			tempProd.CODE = Helpers.MyHelpers.parseToString(dataReader, "CODE");
			tempProd.NAME = Helpers.MyHelpers.parseToString(dataReader, "NAME");
			tempProd.MEASUREMENTUNIT = Helpers.MyHelpers.parseToString(dataReader, "MEASUREMENTUNIT");
			tempProd.CATEGORYID = Helpers.MyHelpers.parseToString(dataReader, "CATEGORYID");
			tempProd.TAXCATEGORYID = Helpers.MyHelpers.parseToString(dataReader, "TAXCATEGORYID");
			tempProd.PRICE = Helpers.MyHelpers.parseToFloat(dataReader, "PRICE", 0);
			tempProd.PRODUCTTYPE = Helpers.MyHelpers.parseToInt(dataReader, "PRODUCTTYPE", 0);
			tempProd.ISSCALE = Helpers.MyHelpers.parseToInt(dataReader, "ISSCALE", 0);
			tempProd.TYPE = Helpers.MyHelpers.parseToInt(dataReader, "TYPE", 0);
			tempProd.PRINTED = Helpers.MyHelpers.parseToInt(dataReader, "PRINTED", 0);
			tempProd.DONE = Helpers.MyHelpers.parseToInt(dataReader, "DONE", 0);
			tempProd.DONEDATE = Helpers.MyHelpers.parseToDate(dataReader, "DONEDATE");
			tempProd.DONEUSER = Helpers.MyHelpers.parseToString(dataReader, "DONEUSER");
			tempProd.CLAVEPRODSERV = Helpers.MyHelpers.parseToString(dataReader, "CLAVEPRODSERV");
			tempProd.LINPROD = Helpers.MyHelpers.parseToString(dataReader, "LINPROD");
			tempProd.COMPRADOR = Helpers.MyHelpers.parseToString(dataReader, "COMPRADOR");
			tempProd.JEFEDEPARTAMENTO = Helpers.MyHelpers.parseToString(dataReader, "JEFEDEPARTAMENTO");
			tempProd.PROVEEDOR1 = Helpers.MyHelpers.parseToString(dataReader, "PROVEEDOR1");
			tempProd.PROVEEDOR2 = Helpers.MyHelpers.parseToString(dataReader, "PROVEEDOR2");

			// Must stay after the assignments above, because obtenerTotal reads TAXCATEGORYID and
			// PRICE, which are only set there.
			tempProd.PrecioConImpuestos = obtenerTotal(tempProd);
		}

		/// <summary>
		/// Returns PRICE with the tax scheme for TAXCATEGORYID applied, or PRICE unchanged when
		/// getByEsquema returns null; for example, a PRICE of 100 with no matching scheme yields
		/// 100.
		/// </summary>
		private float obtenerTotal(TEMP_PROD_CHANGES tempProd)
		{
			float precioConImpuestos = 0f;
			SqlEsquemaRepository esquemaRepository = new SqlEsquemaRepository();
			Esquema esquemaImpuestos = esquemaRepository.getByEsquema(tempProd.TAXCATEGORYID);
			if(esquemaImpuestos == null)
			{
				precioConImpuestos = tempProd.PRICE;
			}
			else
			{
				precioConImpuestos = esquemaImpuestos.calcularTotalConImpuestos(tempProd.PRICE);
			}
			return precioConImpuestos;
		}

		/// <summary>
		/// TOP 1 returns at most one row even when several share the ID, so the callback in
		/// getTempProd runs zero or one time.
		/// </summary>
		private string querySelectBy(string id)
		{
			// Nombre de la tabla TEMP_PROD_CHANGES
			string tableName = FormatTableDatabase.getTableBriletec("TEMP_PROD_CHANGES");
			// Query de busqueda
			string query = string.Format("SELECT TOP 1 * FROM {0} WHERE ID=@ID", tableName);
			// Regresa el query de busqueda
			return query;
		}

		/// <summary>
		/// Both bounds are derived from `from` through addTimeSpan with 00:00:00 and 23:59:59,
		/// formatted by toFormatSAE and embedded in the query text. The &gt;= and &lt;= make the
		/// range inclusive at both ends, and ORDER BY FOLIO sets the order of the returned list.
		/// </summary>
		private string querySelectByDate(DateTime from)
		{
			// Obtener el inicio del día y de fin del día
			DateTime fromDay = Helpers.MyHelpers.addTimeSpan(from, new TimeSpan(0, 0, 0));
			DateTime toDay = Helpers.MyHelpers.addTimeSpan(from, new TimeSpan(23, 59, 59));
			// Nombre de la tabla TEMP_PROD_CHANGES
			string tableName = FormatTableDatabase.getTableBriletec("TEMP_PROD_CHANGES");
			// Query de busqueda
			string query = string.Format("SELECT * FROM {0} WHERE DATE >= '{1}' AND DATE <= '{2}' ORDER BY FOLIO", tableName, Helpers.MyHelpers.toFormatSAE(fromDay), Helpers.MyHelpers.toFormatSAE(toDay));
			// Regresa el query de busqueda
			return query;
		}
	}
}
