/*
 * Reads warehouse rows from the SAE ALMACENES table, whose name comes from
 * FormatTableDatabase.getTableSae, opening a new SqlConnectionDB on each call. getBy filters on
 * CVE_ALM and getAlmacenes reads every row. Both map rows through readAlmacen, passing it a new
 * ALMACENES object to fill from the current reader row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.ConcreteSae7
{
    public class SqlALMACENESRepository : IALMACENESRepository
    {
        /// <summary>
        /// Returns null when no warehouse has this key, because almacen is only set in the row
        /// callback. If several rows matched, the last one read would be returned.
        /// </summary>
        public ALMACENES getBy(int claveAlmacenActual)
        {
            ALMACENES almacen = null;
            var sql = getQueryBy();
            var connectionDB = new SqlConnectionDB();

            var parameters = new List<IDataParameter>();
            parameters.Add(new System.Data.SqlClient.SqlParameter("@CVE_ALM", claveAlmacenActual));

            connectionDB.query(sql, (dataReader) =>
            {
                almacen = new ALMACENES();
                readAlmacen(almacen, dataReader);
            }, parameters);
            return almacen;
        }

        /// <summary>
        /// An empty table yields an empty list rather than null.
        /// </summary>
        public IEnumerable<ALMACENES> getAlmacenes()
        {
            var almacenes = new List<ALMACENES>();
            var sql = getQuery();
            var connectionDB = new SqlConnectionDB();
            connectionDB.query(sql, (dataReader) =>
            {
                var almacen = new ALMACENES();
                readAlmacen(almacen, dataReader);
                almacenes.Add(almacen);
            });
            return almacenes;
        }

        /// <summary>
        /// Maps columns by name with typed helpers: ints for the keys and LISTA_PREC, floats for
        /// LAT and LON, and a date for VERSION_SINC. It relies on SELECT * returning all fourteen
        /// columns.
        /// </summary>
        private void readAlmacen(ALMACENES almacen, IDataReader dataReader)
        {
            almacen.CVE_ALM = dataReader.parseToInt("CVE_ALM");
            almacen.DESCR = dataReader.parseToString("DESCR");
            almacen.DIRECCION = dataReader.parseToString("DIRECCION");
            almacen.ENCARGADO = dataReader.parseToString("ENCARGADO");
            almacen.TELEFONO = dataReader.parseToString("TELEFONO");
            almacen.LISTA_PREC = dataReader.parseToInt("LISTA_PREC");
            almacen.CUEN_CONT = dataReader.parseToString("CUEN_CONT");
            almacen.CVE_MENT = dataReader.parseToInt("CVE_MENT");
            almacen.CVE_MSAL = dataReader.parseToInt("CVE_MSAL");
            almacen.STATUS = dataReader.parseToString("STATUS");
            almacen.LAT = dataReader.parseToFloat("LAT");
            almacen.LON = dataReader.parseToFloat("LON");
            almacen.UUID = dataReader.parseToString("UUID");
            almacen.VERSION_SINC = dataReader.parseToDate("VERSION_SINC");
        }

        private string getQuery()
        {
            var sql = "";
            var ALMACENES = FormatTableDatabase.getTableSae("ALMACENES");
            sql += string.Format("SELECT * FROM {0}", ALMACENES);
            return sql;
        }

        private string getQueryBy()
        {
            var sql = "";
            var ALMACENES = FormatTableDatabase.getTableSae("ALMACENES");
            sql += string.Format("SELECT * FROM {0} WHERE CVE_ALM=@CVE_ALM", ALMACENES);
            // Each getBy call prints the generated SQL to the console.
            Console.WriteLine(sql);
            return sql;
        }
    }
}
