/*
 * Fetches sales totals for one article from the INVEERP_VENTAS table: annual sales, the previous
 * month's sales and sales up to today, keyed by CVE_ART. The constructor takes no argument, so the
 * connection is the default SqlConnectionDB.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlMinveErpConsolidadoRepository:IMinveErpConsolidadoRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlMinveErpConsolidadoRepository()
        {
            connectionSql = new SqlConnectionDB();
        }

        public SummaryMinveReport getSummary(string cve_art)
        {
            var query = getQuery();
            var parameters = new List<IDataParameter>();
            // A null article key is sent as DBNull.Value, which is how ADO.NET passes a SQL NULL
            // parameter.
            parameters.Add(new SqlParameter("@CVE_ART", (object)cve_art ?? DBNull.Value));
            // Stays null when no row matches. If several rows match, the last one read wins.
            SummaryMinveReport summary = null;
            connectionSql.query(query, (dataReader) =>
            {
                summary = new SummaryMinveReport();
                summary.VentaAnual = dataReader.parseToFloat("VentaAnual");
                summary.VentaMesAnterior = dataReader.parseToFloat("VentaMesAnterior");
                summary.VentaAlDiaDeHoy = dataReader.parseToFloat("VentaAlDiaDeHoy");
            }, parameters);

            return summary;
        }

        private string getQuery()
        {
            var query = "";

            var tabla = FormatTableDatabase.getTableErp("INVEERP_VENTAS");
            query += string.Format("SELECT * FROM {0} WHERE CVE_ART = @CVE_ART",tabla);

            return query;
        }

    }
}
