/*
 * Writes a sale's products to the ERP's VentasBriletec table, with one INSERT per product through
 * the injected connection. save walks the product list and calls saveProducto for each entry.
 * getAll is not implemented and throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Entities;

namespace Model.Concrete
{
	/// <summary>
	/// Stores each sold product line of a sale in the ERP's VentasBriletec table.
	/// </summary>
	public class SqlVentaBriletecRepository : IVentaBriletecRepository
	{
		private ISqlConnectionDB sqlConnection;

		/// <summary>
		/// Unlike SqlTblControlRepository and SqlTipoOrdenRepository, no default connection is
		/// created here, so the caller must supply one.
		/// </summary>
		public SqlVentaBriletecRepository(ISqlConnectionDB sqlConnection)
		{
			this.sqlConnection = sqlConnection;
		}

		public IEnumerable<VentaBriletec> getAll()
		{
			throw new NotSupportedException();
		}

		public bool save(VentaBriletec venta)
		{
			bool result = true;
			foreach(VentaBriletec_Producto producto in venta.Productos)
			{
				// Because && short-circuits, once an insert fails saveProducto is not called for
				// the remaining products, and products already inserted stay in the table. An
				// empty product list returns true.
				result = result && saveProducto(producto);
			}
			return result;
		}

		private bool saveProducto(VentaBriletec_Producto producto)
		{
			bool result = false;
			// Query
			string query = getQuerySave();
			// Parámetros
			List<IDataParameter> parameters = new List<IDataParameter>();
			parameters.Add(new SqlParameter("@NumeroSucursal", producto.NumeroSucursal));
			parameters.Add(new SqlParameter("@NumeroAlmacen", producto.NumeroAlmacen));
			parameters.Add(new SqlParameter("@CVE_ART", producto.CVE_ART));
			parameters.Add(new SqlParameter("@DESCR", producto.DESCR));
			parameters.Add(new SqlParameter("@UNI_MED", producto.UNI_MED));
			parameters.Add(new SqlParameter("@CVE_ESQIMP", producto.CVE_ESQIMPU));
			parameters.Add(new SqlParameter("@CANT", producto.CANT));
			parameters.Add(new SqlParameter("@EXIST", producto.EXIST));
			// Ejecuta el query
			int affectedRows = sqlConnection.nonQuery(query, parameters);
			// Resultado
			result = affectedRows >= 1;
			return result;
		}

		private string getQuerySave()
		{
			string query = "";
			string tableName = FormatTableDatabase.getTableErp("VentasBriletec");
			query += string.Format("INSERT INTO {0}", tableName);
			query += "(NumeroSucursal,NumeroAlmacen,CVE_ART,DESCR,UNI_MED,CVE_ESQIMP,CANT,EXIST)";
			query += "VALUES(@NumeroSucursal,@NumeroAlmacen,@CVE_ART,@DESCR,@UNI_MED,@CVE_ESQIMP,@CANT,@EXIST)";
			return query;
		}
	}
}
