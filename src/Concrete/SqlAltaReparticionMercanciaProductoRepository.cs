/*
 * Reads and updates one warehouse's PxR quantity column in the Reparticiones_Productos table, and
 * totals the three PxR columns for a repartition folio. The warehouse number selects the column
 * through getCampoCantidad. The query builders put table and column names into the SQL text, while
 * Id, quantity and folio go in as parameters. Each public method catches any exception, writes it
 * to the console and returns 0 or false. A failure therefore looks the same as a zero result.
 */
using Model.Abstract;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlAltaReparticionMercanciaProductoRepository : IAltaReparticionMercanciaProductoRepository
    {
        private ISqlConnectionDB connectionSql;
        /// <summary>
        /// With no argument a new SqlConnectionDB is created, so another ISqlConnectionDB can be
        /// passed in instead.
        /// </summary>
        public SqlAltaReparticionMercanciaProductoRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        public float getCurrentPxR(int numeroAlmacen, int idProductoReparticion)
        {
            float pxr = 0;
            try
            {
                string query = queryCurrentPxR(numeroAlmacen);
                var parameterList = new List<IDataParameter>();
                parameterList.Add(new SqlParameter("@Id", idProductoReparticion));
                Action<IDataReader> read = delegate (IDataReader dataReader)
                {
                    // pxr starts at 0 and changes only inside this delegate, so when no row is
                    // read the method returns 0.
                    pxr = MyHelpers.parseToFloat(dataReader, "CantidadPXR", 0);
                };
                connectionSql.query(query, read, parameterList);
            }
            catch (Exception e)
            {
                Console.WriteLine(String.Format("Error: {0}",e));
            }
            return pxr;
        }
        public bool updatePxr(int numeroAlmacen, int idProductoReparticion, float newPxr)
        {
            bool isUpdated = false;
            try
            {
                string query = queryUpdatePxR(numeroAlmacen);
                var parameterList = new List<IDataParameter>();
                parameterList.Add(new SqlParameter("@Id", idProductoReparticion));
                parameterList.Add(new SqlParameter("@CantidadPXR", newPxr));
                int filasAfectadas = connectionSql.nonQuery(query, parameterList);
                // Success means at least one row changed. An Id that matches nothing returns false
                // without an exception.
                isUpdated = filasAfectadas > 0;
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error: {0}",e));
            }
            return isUpdated;
        }

        public float getTotalPxRPorFolio(string folio)
        {
            float total = 0;
            try
            {
                string query = queryTotalPxRPorFolio();
                var parameterList = new List<IDataParameter>();
                parameterList.Add(new SqlParameter("@Folio", folio));
                Action<IDataReader> read = delegate (IDataReader dataReader)
                {
                    var totalCM = MyHelpers.parseToFloat(dataReader, "TotalCM", 0);
                    var totalCB = MyHelpers.parseToFloat(dataReader, "TotalCB", 0);
                    var totalFM = MyHelpers.parseToFloat(dataReader, "TotalFM", 0);
                    // The three warehouse totals are added together. For example, TotalCM 10,
                    // TotalCB 5 and TotalFM 2.5 give 17.5.
                    total =  totalCM + totalCB + totalFM;
                };
                connectionSql.query(query, read, parameterList);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return total;
        }

        string queryCurrentPxR(int numeroAlmacen)
        {
            string query = "";
            string tableRep = FormatTableDatabase.getTableErp("Reparticiones_Productos");
            string fieldCant = getCampoCantidad(numeroAlmacen);
            // The column name is part of the SQL text because identifiers cannot be parameters.
            // Only the Id value is passed as @Id.
            query += string.Format("SELECT TOP 1 {0} as CantidadPXR FROM {1} WHERE Id=@Id", fieldCant, tableRep);
            return query;
        }

        string queryUpdatePxR(int numeroAlmacen)
        {
            string query = "";
            string tableRep = FormatTableDatabase.getTableErp("Reparticiones_Productos");
            string fieldCant = getCampoCantidad(numeroAlmacen);
            // Uses the same column choice as queryCurrentPxR, so a read and a later update for one
            // warehouse number touch the same column.
            query += string.Format("UPDATE {0} SET {1} = @CantidadPXR WHERE Id=@Id", tableRep, fieldCant);
            return query;
        }
        string queryTotalPxRPorFolio()
        {
            var tableRep = FormatTableDatabase.getTableErp("Reparticiones_Productos");
            var tableRepEn = FormatTableDatabase.getTableErp("Reparticiones");
            var query = "";
            // Sums each PxR column over every product row whose parent repartition has the given
            // folio, returning one row with three totals.
            query += "SELECT SUM(CantidadCMPXR) as TotalCM,SUM(CantidadCBPXR) as TotalCB,SUM(CantidadFMPXR) as TotalFM ";
            query += String.Format("FROM {0} RP ", tableRep);
            query += String.Format("LEFT JOIN {0} R ", tableRepEn);
            query += "ON RP.ReparticionId = R.Id ";
            query += "WHERE R.Folio=@Folio";
            return query;
        }

        string getCampoCantidad(int numeroAlmacen)
        {
            string fieldCant = "";
            // Only warehouses 16, 23 and 26 map to a column (CM, CB and FM respectively). Any
            // other number leaves the name empty, and that empty name goes into the query text as
            // is.
            switch (numeroAlmacen)
            {
                case 16:
                    fieldCant = "CantidadCMPXR";
                    break;
                case 23:
                    fieldCant = "CantidadCBPXR";
                    break;
                case 26:
                    fieldCant = "CantidadFMPXR";
                    break;
            }
            return fieldCant;
        }
    }
}
