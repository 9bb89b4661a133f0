/*
 * Builds a stock report with one record per INVEERP article, joined by CVE_ART to the four
 * per-warehouse tables INVEERP01 to INVEERP04. Each record carries catalog fields plus stock,
 * last-purchase date and last-sale date for each warehouse. One SqlConnectionDB is created in the
 * constructor and reused by every getAll call. getAll runs a single fixed query and maps each row
 * through a reader callback.
 */
using System.Collections.Generic;
using Model.Abstract;
using Model.Entities;
using FirebirdSql.Data.FirebirdClient;
using Model.Helpers;

namespace Model.Concrete
{
    public class SqlReporteMultialmacenVentasRepository : IReporteMultialmacenVentasRepository
    {
        /// <summary>
        /// Set once in the constructor and shared by every getAll call on this instance.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        public SqlReporteMultialmacenVentasRepository()
        {
            this.connectionSql = new Model.Shared.SqlConnectionDB();
        }

        /// <summary>
        /// Each call runs the full query again and returns a new list. There is no filter, so the
        /// list holds every article the join produces.
        /// </summary>
        public IEnumerable<RegistroReporteMultialmacenVentas> getAll()
        {
            string query = getQuery();
            var registros = new List<RegistroReporteMultialmacenVentas>();

            this.connectionSql.query(query, (dataReader) =>
            {
                var registro = new RegistroReporteMultialmacenVentas();
                
                registro.CVE_ART = dataReader.parseToString("CVE_ART");
                registro.DESCR = dataReader.parseToString("DESCR");
                registro.LIN_PROD = dataReader.parseToString("LIN_PROD");
                registro.UNI_EMP = dataReader.parseToFloat("UNI_EMP", 0);
                registro.CVE_PRODSERV = dataReader.parseToString("CVE_PRODSERV");
                registro.CVE_PROV = dataReader.parseToString("CVE_PROV");
                registro.CVE_PROVCAT = dataReader.parseToString("CVE_PROVCAT");
                registro.ULT_COSTO = dataReader.parseToFloat("ULT_COSTO", 0);
                registro.UNI_MED = dataReader.parseToString("UNI_MED");
                registro.TIPO_ELE = dataReader.parseToString("TIPO_ELE");
                registro.CVE_ESQIMPU = dataReader.parseToInt("CVE_ESQIMPU", 0);
                registro.Comprador = dataReader.parseToString("Comprador");
                
                // This value is overwritten below by the per-warehouse sum.
                registro.EXIST = dataReader.parseToFloat("EXIST", 0);
                registro.FCH_ULTCOM = dataReader.parseToDate("FCH_ULTCOM");
                
                registro.EXIST01 = dataReader.parseToFloat("EXIST01",0);
                registro.FCH_ULTCOM01 = dataReader.parseToDate("FCH_ULTCOM01");
                registro.FCH_ULTVTA01 = dataReader.parseToDate("FCH_ULTVTA01");
                
                registro.EXIST02 = dataReader.parseToFloat("EXIST02",0);
                registro.FCH_ULTCOM02 = dataReader.parseToDate("FCH_ULTCOM02");
                registro.FCH_ULTVTA02 = dataReader.parseToDate("FCH_ULTVTA02");
                
                registro.EXIST03 = dataReader.parseToFloat("EXIST03",0);
                registro.FCH_ULTCOM03 = dataReader.parseToDate("FCH_ULTCOM03");
                registro.FCH_ULTVTA03 = dataReader.parseToDate("FCH_ULTVTA03");

                registro.EXIST04 = dataReader.parseToFloat("EXIST04", 0);
                registro.FCH_ULTCOM04 = dataReader.parseToDate("FCH_ULTCOM04");
                registro.FCH_ULTVTA04 = dataReader.parseToDate("FCH_ULTVTA04");

                // Replaces the SQL sum with the sum of the four parsed values. In SQL the summed
                // column is NULL when any of the four left joins finds no row, while this line
                // adds the parsed values of all four. For example, 5, 0, 2 and 3 give 10.
                registro.EXIST = registro.EXIST01 + registro.EXIST02 + registro.EXIST03 + registro.EXIST04;

                registro.COSTO_PROM = dataReader.parseToFloat("COSTO_PROM", 0);

                registro.CUENT_CONT = dataReader.parseToString("CUENT_CONT");

                registros.Add(registro);
            });
            

            return registros;
        }

        /// <summary>
        /// The left joins keep articles that are missing from a warehouse table. If a warehouse
        /// table held two rows for one CVE_ART, that article would appear twice.
        /// </summary>
        private string getQuery()
        {
            string query = "";

            query += "SELECT INVEERP.CVE_ART as CVE_ART,INVEERP.DESCR as DESCR,INVEERP.UNI_EMP as UNI_EMP,INVEERP.LIN_PROD as LIN_PROD,INVEERP.TIPO_ELE as TIPO_ELE,";
            query += "INVEERP.UNI_MED as UNI_MED,INVEERP.FCH_ULTCOM as FCH_ULTCOM,INVEERP.FCH_ULTVTA as FCH_ULTVTA,INVEERP.ULT_COSTO AS ULT_COSTO,";
            query += "INVEERP.CVE_PRODSERV AS CVE_PRODSERV, INVEERP.CVE_PROV AS CVE_PROV, INVEERP.CVE_PROVCAT AS CVE_PROVCAT,INVEERP.Comprador AS Comprador, ";
            query += "(INVEERP01.EXIST+INVEERP02.EXIST+INVEERP03.EXIST+INVEERP04.EXIST) AS EXIST,";
            query += "INVEERP01.EXIST AS EXIST01,INVEERP02.EXIST AS EXIST02,";
            query += "INVEERP03.EXIST AS EXIST03,INVEERP04.EXIST AS EXIST04,";
            query += "INVEERP01.FCH_ULTVTA AS FCH_ULTVTA01,INVEERP01.FCH_ULTCOM AS FCH_ULTCOM01,";
            query += "INVEERP02.FCH_ULTVTA AS FCH_ULTVTA02,INVEERP02.FCH_ULTCOM AS FCH_ULTCOM02,";
            query += "INVEERP03.FCH_ULTVTA AS FCH_ULTVTA03,INVEERP03.FCH_ULTCOM AS FCH_ULTCOM03,";
            query += "INVEERP04.FCH_ULTVTA AS FCH_ULTVTA04,INVEERP04.FCH_ULTCOM AS FCH_ULTCOM04,";
            query += "INVEERP.COSTO_PROM as COSTO_PROM,INVEERP.CVE_ESQIMPU as CVE_ESQIMPU,INVEERP.CUENT_CONT as CUENT_CONT ";
            query += "FROM dbo.INVEERP ";
            query += "LEFT JOIN INVEERP01 ON INVEERP.CVE_ART = INVEERP01.CVE_ART ";
            query += "LEFT JOIN INVEERP02 ON INVEERP.CVE_ART = INVEERP02.CVE_ART ";
            query += "LEFT JOIN INVEERP03 ON INVEERP.CVE_ART = INVEERP03.CVE_ART ";
            query += "LEFT JOIN INVEERP04 ON INVEERP.CVE_ART = INVEERP04.CVE_ART ";
            return query;
        }
    }
}
