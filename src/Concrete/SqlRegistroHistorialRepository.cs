/*
 * Keeps the ERP history table HistorialRegistros. save adds rows, and readHistorial reads them
 * back, either all of them or only one kind. Two day reports join each history row of one kind to
 * its detail table. Every read runs through connectionSql.query with a callback that is called
 * once per row and adds to a list, so an empty result gives an empty list rather than null. Both
 * reports take their kind and day range from dayParameters and use a LEFT JOIN, so each history
 * row of the day appears at least once even when its detail row is missing. The only state is the
 * connection set by the constructor.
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
    /// <summary>
    /// Activity history in the ERP table HistorialRegistros, and the daily reports that join it
    /// by folio and key with inve_altas (registered products) and ProductosCambioPrecio (price
    /// changes).
    /// </summary>
    public class SqlRegistroHistorialRepository : IRegistroHistorialRepository
    {
        /// <summary>
        /// Set once by the constructor and shared by every query and insert; it is never null after
        /// construction.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        public SqlRegistroHistorialRepository(ISqlConnectionDB connectionSql = null)
        {
            // The parameter defaults to null, and then a new SqlConnectionDB is made, so callers
            // that pass nothing still get a connection.
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        public IEnumerable<RegistroHistorial> getHistorial()
        {
            string table = FormatTableDatabase.getTableErp("HistorialRegistros");
            // No WHERE and no ORDER BY: every row comes back, in whatever order the server returns
            // them.
            string query = string.Format("SELECT * FROM {0}", table);
            return readHistorial(query, null);
        }

        public IEnumerable<RegistroHistorial> getHistorial(RegistroHistorialTipo tipo)
        {
            string table = FormatTableDatabase.getTableErp("HistorialRegistros");
            string query = string.Format("SELECT * FROM {0} WHERE Tipo = @Tipo", table);

            // Tipo is stored as the enum's integer. The value is boxed to object so the
            // SqlParameter(name, value) constructor is chosen, not the one that takes a SqlDbType.
            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@Tipo", (object)(int)tipo)
            };

            return readHistorial(query, parameters);
        }

        public bool save(RegistroHistorial item)
        {
            string table = FormatTableDatabase.getTableErp("HistorialRegistros");
            // Id is left out of the column list, so the table has to fill it; readHistorial reads
            // it back.
            string query = string.Format("INSERT INTO {0}(Folio,ClaveForanea,Usuario,Fecha,Tipo) ", table);
            query += "VALUES(@Folio,@ClaveForanea,@Usuario,@Fecha,@Tipo)";

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@Folio", item.Folio),
                new SqlParameter("@ClaveForanea", item.ClaveForanea),
                new SqlParameter("@Usuario", item.Usuario),
                new SqlParameter("@Fecha", item.Fecha),
                new SqlParameter("@Tipo", (object)(int)item.Tipo)
            };

            int rows = connectionSql.nonQuery(query, parameters);
            // A single-row INSERT reports 1 affected row, which gives true.
            return rows >= 1;
        }

        /// <summary>
        /// Products registered on the day, with their inve_altas record; a history entry with no
        /// such record still gives a line, with only the history fields.
        /// </summary>
        public IEnumerable<ReporteAltaProducto> getReporteAltaProductoBy(DateTime day)
        {
            // Filled by the per-row callback; a day with no entry of this kind gives an empty
            // list.
            List<ReporteAltaProducto> reporte = new List<ReporteAltaProducto>();
            string historial = FormatTableDatabase.getTableErp("HistorialRegistros");
            string altas = FormatTableDatabase.getTableErp("inve_altas");
            string query = "SELECT H.Folio AS FolioHistorial,H.ClaveForanea,H.Usuario,H.Fecha,A.DESCR,A.LIN_PROD,A.PROVEEDOR1,A.PRECIO1 ";
            query += string.Format("FROM {0} H ", historial);
            // CLV_ALTA is cast to VARCHAR(20) so it can be compared with the text Folio of the
            // history, and the article key must also match ClaveForanea. When nothing matches, the
            // LEFT JOIN keeps the history row with A's columns NULL. More than one match gives one
            // line per match.
            query += string.Format("LEFT JOIN {0} A ON CAST(A.CLV_ALTA AS VARCHAR(20)) = H.Folio AND A.CLV_ART = H.ClaveForanea ", altas);
            // The day is a half-open range on the full timestamp, so entries at any time of that
            // day are kept; lines come out in time order.
            query += "WHERE H.Tipo = @Tipo AND H.Fecha >= @Desde AND H.Fecha < @Hasta ORDER BY H.Fecha";

            connectionSql.query(query, (dataReader) =>
            {
                ReporteAltaProducto linea = new ReporteAltaProducto();
                // Read under the alias FolioHistorial given in the SELECT, not as Folio.
                linea.Folio = dataReader.parseToString("FolioHistorial");
                linea.Clave = dataReader.parseToString("ClaveForanea");
                linea.Usuario = dataReader.parseToString("Usuario");
                linea.Fecha = dataReader.parseToDate("Fecha");
                linea.Descripcion = dataReader.parseToString("DESCR");
                linea.Linea = dataReader.parseToString("LIN_PROD");
                linea.Proveedor = dataReader.parseToString("PROVEEDOR1");
                linea.Precio1 = dataReader.parseToFloat("PRECIO1");
                reporte.Add(linea);
            }, dayParameters(RegistroHistorialTipo.AltaProducto, day));

            return reporte;
        }

        /// <summary>
        /// Price changes made on the day, with their ProductosCambioPrecio row; a history entry
        /// with no such row still gives a line, with only the history fields.
        /// </summary>
        public IEnumerable<ReporteCambioPrecio> getReporteCambioPrecioBy(DateTime day)
        {
            List<ReporteCambioPrecio> reporte = new List<ReporteCambioPrecio>();
            string historial = FormatTableDatabase.getTableErp("HistorialRegistros");
            string cambios = FormatTableDatabase.getTableErp("ProductosCambioPrecio");
            string query = "SELECT H.Folio AS FolioHistorial,H.ClaveForanea,H.Usuario,H.Fecha,P.Descripcion,P.Precio1,P.NuevoPrecio1,P.Precio3,P.NuevoPrecio3 ";
            query += string.Format("FROM {0} H ", historial);
            // Same join as the products report: P.Folio as text against the history Folio, and
            // P.Clave against ClaveForanea. Unmatched entries keep their line with P's columns
            // NULL.
            query += string.Format("LEFT JOIN {0} P ON CAST(P.Folio AS VARCHAR(20)) = H.Folio AND P.Clave = H.ClaveForanea ", cambios);
            query += "WHERE H.Tipo = @Tipo AND H.Fecha >= @Desde AND H.Fecha < @Hasta ORDER BY H.Fecha";

            connectionSql.query(query, (dataReader) =>
            {
                ReporteCambioPrecio linea = new ReporteCambioPrecio();
                linea.Folio = dataReader.parseToString("FolioHistorial");
                linea.Clave = dataReader.parseToString("ClaveForanea");
                linea.Usuario = dataReader.parseToString("Usuario");
                linea.Fecha = dataReader.parseToDate("Fecha");
                linea.Descripcion = dataReader.parseToString("Descripcion");
                // Precio1 and Precio3 are read next to their new values, one pair each.
                linea.Precio1 = dataReader.parseToFloat("Precio1");
                linea.NuevoPrecio1 = dataReader.parseToFloat("NuevoPrecio1");
                linea.Precio3 = dataReader.parseToFloat("Precio3");
                linea.NuevoPrecio3 = dataReader.parseToFloat("NuevoPrecio3");
                reporte.Add(linea);
            }, dayParameters(RegistroHistorialTipo.CambioPrecio, day));

            return reporte;
        }

        /// <summary>
        /// The kind and the whole day, from midnight up to (not including) the next midnight.
        /// </summary>
        private List<IDataParameter> dayParameters(RegistroHistorialTipo tipo, DateTime day)
        {
            // day.Date drops the time, so any time on the same day gives the same range. For a day
            // passed at 15:30, @Desde is that day's midnight and @Hasta is the next one, so an
            // entry at 23:59 of that day is in and one at the next midnight is not.
            return new List<IDataParameter>
            {
                new SqlParameter("@Tipo", (object)(int)tipo),
                new SqlParameter("@Desde", day.Date),
                new SqlParameter("@Hasta", day.Date.AddDays(1))
            };
        }

        private IEnumerable<RegistroHistorial> readHistorial(string query, List<IDataParameter> parameters)
        {
            // Shared by both getHistorial overloads; parameters is null for the unfiltered one.
            List<RegistroHistorial> historial = new List<RegistroHistorial>();

            connectionSql.query(query, (dataReader) =>
            {
                RegistroHistorial registro = new RegistroHistorial();
                registro.Id = dataReader.parseToInt("Id");
                registro.Folio = dataReader.parseToString("Folio");
                registro.ClaveForanea = dataReader.parseToString("ClaveForanea");
                registro.Usuario = dataReader.parseToString("Usuario");
                registro.Fecha = dataReader.parseToDate("Fecha");
                // Tipo comes back as its stored integer and is cast to the enum; a number with no
                // matching member still casts without error.
                registro.Tipo = (RegistroHistorialTipo)dataReader.parseToInt("Tipo");
                historial.Add(registro);
            }, parameters);

            return historial;
        }
    }
}
