/*
 * Reads account entries (number, name and type) from Firebird through an ISqlConnectionDB. It can
 * fetch the first 1000 rows of a table, or up to 1000 rows whose number contains a filter.
 * readCuenta maps each result into a CuentaCOI that is added to a list. The filtered query uses a
 * table named from the current year and the configured company.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace Model.Concrete
{
    public class FireBirdCuentaCOIRepository : ICuentaCOIRepository
    {
        private ISqlConnectionDB connectionSql;

        public FireBirdCuentaCOIRepository()
        {
            // The field is always null when the constructor runs, so each instance gets a new
            // FirebirdConnection.
            if (connectionSql == null)
            {
                connectionSql = new FirebirdConnection();
            }
        }
        public IEnumerable<CuentaCOI> getCuentas()
        {
            string query = this.querySelect();
            IList<CuentaCOI> cuentas = new List<CuentaCOI>();

            // The callback passed to query builds one CuentaCOI from the reader's current record
            // and appends it. The third argument is passed as null.
            connectionSql.query(query, new Action<IDataReader>((dataReader) =>
            {
                var cuenta = new CuentaCOI();
                readCuenta(cuenta, dataReader);
                cuentas.Add(cuenta);
            }),null);

            return cuentas;
        }

        public IEnumerable<CuentaCOI> getCuentasByFilter(string filter)
        {
            string query = querySelectFilter(filter);
            IList<CuentaCOI> cuentas = new List<CuentaCOI>();

            connectionSql.query(query, new Action<IDataReader>((dataReader) =>
            {
                var cuenta = new CuentaCOI();
                readCuenta(cuenta, dataReader);
                cuentas.Add(cuenta);
            }), null);

            return cuentas;
        }

        private void readCuenta(CuentaCOI cuenta, IDataReader dataReader)
        {
            cuenta.Nombre = MyHelpers.parseToString(dataReader, "nombre");
            cuenta.Tipo = MyHelpers.parseToString(dataReader, "tipo");
            cuenta.Num_cta = MyHelpers.parseToString(dataReader, "num_cta");
        }

        private string querySelect()
        {
            // getTableCoi returns the name unchanged, so this query reads the plain CUENTAS table.
            string table = FormatTableDatabase.getTableCoi("CUENTAS");
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("SELECT FIRST(1000) num_cta, nombre, tipo FROM {0}", table));

            return sb.ToString();
        }

        private string querySelectFilter(string cuenta)
        {
            SqlConfiguracionRepository configuracionRepository = new SqlConfiguracionRepository();
            Configuracion config = configuracionRepository.getConfiguracion();

            // Company '00' means no suffix. With the year's last two digits YY and EMPRESA_COI
            // '01', the table is CUENTASYY01; with '00' it is CUENTASYY.
            string empresaCoi = config.COI.EMPRESA_COI;
            string empresa = "";
            if(empresaCoi != "00")
            {
                empresa = empresaCoi;
            }
            else
            {
                empresa = "";
            }

            string currentYear = DateTime.Now.Year.ToString().Substring(2, 2);
            string tableName = string.Format("{0}{1}{2}", FormatTableDatabase.getTableCoi("CUENTAS"), currentYear, empresa);
            // Doubling single quotes keeps the filter inside the LIKE literal, so 12'3 becomes
            // 12''3. A null filter formats as empty, giving '%%', which matches any account
            // number.
            string cuentaSegura = cuenta == null ? null : cuenta.Replace("'", "''");
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("SELECT FIRST(1000) num_cta, nombre, tipo FROM {0}"
                      +" WHERE NUM_CTA like '%{1}%'"
                      , tableName,  cuentaSegura));
            // The finished query is echoed to the console before it is returned.
            Console.WriteLine(sb.ToString());
            return sb.ToString();
        }

    }

}
