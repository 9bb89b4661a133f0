/*
 * Reads log records from the SAE "BITA" table and maps each row into a RegistroBitacora. It can
 * return either every row or only the rows for one activity. Each public method gets its SQL text
 * from a private builder and hands it to the shared query method. That method opens a new
 * SqlConnectionDB on each call and fills a list through a per-row callback, so no state is kept
 * between calls.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;

namespace Model.Concrete
{
    public class SqlBitacoraRepository : IBitacoraRepository
    {

        public IEnumerable<RegistroBitacora> getAll()
        {
            List<RegistroBitacora> registros = new List<RegistroBitacora>();

            string sql = createQuery();

            registros = query(sql);

            return registros;
        }

        /// <summary>
        /// Returns only the log rows whose CVE_ACTIVIDAD matches the given activity; an empty list
        /// comes back when none match.
        /// </summary>
        public IEnumerable<RegistroBitacora> getByClaveActividad(ActividadesERP actividad)
        {
            List<RegistroBitacora> registros = new List<RegistroBitacora>();

            // The enum is passed as its underlying integer, so the filter compares against that
            // number rather than the member name.
            string sql = createFilterQuery((int)actividad);

            registros = query(sql);

            return registros;
        }

        private string createQuery()
        {
            string bitaTable = FormatTableDatabase.getTableSae("BITA");
            string sql = string.Format("SELECT * FROM {0}", bitaTable);

            return sql;
        }

        private string createFilterQuery(int claveActividad)
        {
            string bitaTable = FormatTableDatabase.getTableSae("BITA");
            // The key is written into the SQL text as a quoted literal rather than bound as a
            // parameter. For example, an activity whose value is 3 yields WHERE CVE_ACTIVIDAD =
            // '3'.
            string sql = string.Format("SELECT * FROM {0} WHERE CVE_ACTIVIDAD = '{1}'", bitaTable, claveActividad);

            return sql;
        }

        private List<RegistroBitacora> query(string sql)
        {
            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();
            List<RegistroBitacora> registros = new List<RegistroBitacora>();
            // The lambda builds one RegistroBitacora each time the connection invokes it and
            // appends it to the shared list. Null is passed for parameters because the statement
            // has no placeholders.
            sqlConnectionDB.query(sql, (dataReader) => {
                RegistroBitacora registro = new RegistroBitacora();
                registro.CVE_BITA = MyHelpers.parseToInt(dataReader, "CVE_BITA");
                registro.CVE_CLIE = MyHelpers.parseToString(dataReader, "CVE_CLIE");
                registro.CVE_CAMPANIA = MyHelpers.parseToString(dataReader, "CVE_CAMPANIA");
                registro.CVE_ACTIVIDAD = MyHelpers.parseToString(dataReader, "CVE_ACTIVIDAD");
                registro.FECHAHORA = MyHelpers.parseToDate(dataReader, "FECHAHORA");
                registro.CVE_USUARIO = MyHelpers.parseToInt(dataReader, "CVE_USUARIO");
                registro.OBSERVACIONES = MyHelpers.parseToString(dataReader, "OBSERVACIONES");
                registro.STATUS = MyHelpers.parseToString(dataReader, "STATUS");
                registro.NOM_USUARIO = MyHelpers.parseToString(dataReader, "NOM_USUARIO");
                registros.Add(registro);
            }, null);
            return registros;
        }
    }
}
