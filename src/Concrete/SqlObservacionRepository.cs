/*
 * Reads and writes document observations in the SAE table from "OBS_DOCC", whose keys come from
 * the ULT_CVE counter in the "TBLCONTROL" row with ID_TABLA 57. getFolioActual reads that counter;
 * save advances the folio it is given with NextFolio, inserts the text under the resulting number
 * and writes that number back to ULT_CVE in the same batch. Reads open their own SqlConnectionDB,
 * while save uses the connection from the constructor.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System;
using Model.Helpers;
namespace Model.Concrete
{
    public class SqlObservacionRepository : IObservacionRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlObservacionRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
                connectionSql = new SqlConnectionDB();
            this.connectionSql = connectionSql;
        }
        /// <summary>
        /// Returns "" rather than null when no row has the key.
        /// </summary>
        public string getById(int clave)
        {
            string observacion = "";
            var sqlConnect = new SqlConnectionDB();
            var query = getQuerySearchById(clave);
            sqlConnect.query(query, (dataReader) => {
                observacion = MyHelpers.parseToString(dataReader, "STR_OBS");
            }, null);
            return observacion;
        }

        public FolioObservacion getFolioActual()
        {
            FolioObservacion folio = new FolioObservacion();
            var sqlConnect = new SqlConnectionDB();
            var query = getQuery();
            sqlConnect.query(query, (dataReader) => {
                folio.NumeroFolio = MyHelpers.parseToInt(dataReader, "ULT_CVE",0);
            }, null);

            return folio;
        }

        public bool save(Observacion observacion, FolioObservacion folio)
        {
            bool save = false;
            // A null observation or empty content returns false without touching the folio or the
            // database.
            if (!string.IsNullOrEmpty(observacion?.Content))
            {
                int result = 0;
                // The folio is advanced before the insert, so it stays advanced even when the
                // insert affects no rows.
                folio.NextFolio();
                observacion.Clave = folio.NumeroFolio;
                var query = getInsertQuery(observacion);
                result = connectionSql.nonQuery(query, null);
                save = (result >= 1);
            }
            return save;
        }

        private string getInsertQuery(Observacion observacion)
        {
            var tableOBS = FormatTableDatabase.getTableSae("OBS_DOCC");
            var tableTBLControl = FormatTableDatabase.getTableSae("TBLCONTROL");
            var query = "";
            query += string.Format("INSERT INTO {0}(CVE_OBS, STR_OBS)VALUES({1}, '{2}');",
                tableOBS, observacion.Clave, escapeSql(observacion.Content));
            // Both statements travel in one string separated by semicolons, so inserting key 12
            // leaves ULT_CVE at 12.
            query += string.Format("UPDATE {0} SET ULT_CVE='{1}' WHERE ID_TABLA = 57;",
                tableTBLControl, observacion.Clave);
            return query;
        }

        private string getQuery()
        {
            var tableTBLControl = FormatTableDatabase.getTableSae("TBLCONTROL");
            var query = string.Format("SELECT ULT_CVE FROM {0} WHERE ID_TABLA = 57",tableTBLControl);
            return query;
        }

        private string getQuerySearchById(int clave)
        {
            var tableOBS = FormatTableDatabase.getTableSae("OBS_DOCC");
            var query = string.Format("SELECT STR_OBS FROM {0} WHERE CVE_OBS={1}",tableOBS, clave);
            return query;
        }

        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
     
    }
}
