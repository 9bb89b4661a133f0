/*
 * Serves cascading address lookups from the ERP SEPOMEX table: states, then the municipalities of
 * a state, towns, neighbourhoods, and finally postal codes. Each public method builds its query
 * with a private helper, binds the caller's values as named parameters with null turned into an
 * empty string, and returns one Sepomex object per row with only the matching property set.
 * Municipality, town and neighbourhood names come back upper-cased, with Á, É, Í, Ó and Ú replaced
 * by A, E, I, O and U. The WHERE clauses apply the same replacement to the stored columns, so a
 * value returned by one method can be passed into the next.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete {
    public class SqlSepomexRepository:ISepomexRepository {

        /// <summary>
        /// Returns each state once, upper-cased; GROUP BY ESTADO removes repeats, and the list is
        /// sorted by state.
        /// </summary>
        public IEnumerable<Sepomex> getEstados() {
            List<Sepomex> estados = new List<Sepomex>();
            string sql = queryEstados();
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            connectionSql.query(sql, (dataReader) => {
                Sepomex sepomex = new Sepomex();
                sepomex.Estado = MyHelpers.parseToString(dataReader, "Estado");
                estados.Add(sepomex);
            });
            return estados;
        }

        /// <summary>
        /// The state is compared with ESTADO as stored, without the upper-casing or accent
        /// replacement applied to municipalities.
        /// </summary>
        public IEnumerable<Sepomex> getMunicipios(string estado) {
            List<Sepomex> municipios = new List<Sepomex>();
            string sql = queryMunicipios(estado);
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("ESTADO", (object)estado ?? string.Empty));
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            connectionSql.query(sql, (dataReader) => {
                Sepomex sepomex = new Sepomex();
                sepomex.Municipio = MyHelpers.parseToString(dataReader, "Municipio");
                municipios.Add(sepomex);
            }, parameters);
            return municipios;
        }

        /// <summary>
        /// Parameters are bound by name, so their order in this list does not need to match the
        /// order of the @ names in the SQL.
        /// </summary>
        public IEnumerable<Sepomex> getCiudades(string estado, string municipio) {
            List<Sepomex> ciudades = new List<Sepomex>();
            string sql = queryCiudades(estado, municipio);
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("MUNICIPIO", (object)municipio ?? string.Empty));
            parameters.Add(new SqlParameter("ESTADO", (object)estado ?? string.Empty));
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            connectionSql.query(sql, (dataReader) => {
                Sepomex sepomex = new Sepomex();
                sepomex.Ciudad = MyHelpers.parseToString(dataReader, "Ciudad");
                ciudades.Add(sepomex);
            }, parameters);
            return ciudades;
        }

        /// <summary>
        /// Because queryColonias also accepts a municipality match, neighbourhoods from the whole
        /// municipality can be returned even when ciudad names a single town within it.
        /// </summary>
        public IEnumerable<Sepomex> getColonias(string estado, string municipio, string ciudad) {
            List<Sepomex> colonias = new List<Sepomex>();
            string sql = queryColonias(estado, municipio, ciudad);
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("CIUDAD", (object)ciudad ?? string.Empty));
            parameters.Add(new SqlParameter("MUNICIPIO", (object)municipio ?? string.Empty));
            parameters.Add(new SqlParameter("ESTADO", (object)estado ?? string.Empty));
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            connectionSql.query(sql, (dataReader) => {
                Sepomex sepomex = new Sepomex();
                sepomex.Colonia = MyHelpers.parseToString(dataReader, "Colonia");
                colonias.Add(sepomex);
            }, parameters);
            return colonias;
        }

        /// <summary>
        /// Postal codes are filtered by neighbourhood, state and municipality; no town is used at
        /// this step.
        /// </summary>
        public IEnumerable<Sepomex> getCodigosPostales(string estado,string municipio,string colonia) {
            List<Sepomex> codigos = new List<Sepomex>();
            string sql = queryCps(estado, municipio, colonia);
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("COLONIA", (object)colonia ?? string.Empty));
            parameters.Add(new SqlParameter("ESTADO", (object)estado ?? string.Empty));
            parameters.Add(new SqlParameter("MUNICIPIO", (object)municipio ?? string.Empty));
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            connectionSql.query(sql, (dataReader) => {
                Sepomex sepomex = new Sepomex();
                sepomex.CodigoPostal = MyHelpers.parseToString(dataReader, "CodigoPostal");
                codigos.Add(sepomex);
            }, parameters);
            return codigos;
        }

        private string queryEstados() {
            string sepomex = FormatTableDatabase.getTableErp("SEPOMEX");
            string sql = string.Format( @"SELECT UPPER(ESTADO) AS Estado FROM {0} GROUP BY ESTADO ORDER BY ESTADO", sepomex);
            return sql;
        }

        private string queryMunicipios(string estado) {
            string sepomex = FormatTableDatabase.getTableErp("SEPOMEX");
            // UPPER runs before the five nested replace calls, so a stored 'Mérida' becomes
            // 'MÉRIDA' and then 'MERIDA'.
            string sql = string.Format(@"SELECT replace(replace(replace(replace(replace(UPPER(MUNICIPIO), 'Á', 'A'), 'É', 'E'), 'Í', 'I'), 'Ó', 'O'), 'Ú', 'U') AS Municipio FROM {0} WHERE ESTADO = @ESTADO GROUP BY MUNICIPIO ORDER BY MUNICIPIO", sepomex);
            return sql;
        }

        private string queryCiudades(string estado, string municipio) {
            // The WHERE clause applies the same replacement to MUNICIPIO, so the municipality must
            // be passed upper-cased and unaccented, as getMunicipios returns it. DISTINCT merges
            // towns that become identical after this normalisation.
            string sepomex = FormatTableDatabase.getTableErp("SEPOMEX");
            // A null town falls back to the municipality name. These queries use the table name
            // built above.
            string sql = string.Format(@"select DISTINCT " +
                " replace(replace(replace(replace(replace(ISNULL(UPPER(CIUDAD), UPPER(MUNICIPIO)), 'Á', 'A'), 'É', 'E'), 'Í', 'I'), 'Ó', 'O'), 'Ú', 'U')CIUDAD" +
                " FROM {0} WHERE replace(replace(replace(replace(replace(UPPER(MUNICIPIO), 'Á', 'A'), 'É', 'E'), 'Í', 'I'), 'Ó', 'O'), 'Ú', 'U') = @MUNICIPIO AND ESTADO = @ESTADO GROUP BY CIUDAD,MUNICIPIO ORDER BY CIUDAD", sepomex);
            return sql;
        }

        private string queryColonias(string estado,string municipio,string ciudad) {
            // The ciudad value is compared with CIUDAD after the same replacement; a row with a
            // NULL CIUDAD can still match through its municipality.
            string sepomex = FormatTableDatabase.getTableErp("SEPOMEX");
            // A town match or a municipality match is accepted, and either one also requires
            // the state.
            string sql = string.Format(@"SELECT replace( replace ( replace  (replace(replace(UPPER(COLONIA),'Á','A'),'É','E'),'Í','I'),'Ó','O'),'Ú','U') as Colonia FROM {0} WHERE (replace(replace(replace(replace(replace(UPPER(CIUDAD), 'Á', 'A'), 'É', 'E'), 'Í', 'I'), 'Ó', 'O'), 'Ú', 'U')= @CIUDAD" +
                " OR replace(replace(replace(replace(replace(UPPER(MUNICIPIO), 'Á', 'A'), 'É', 'E'), 'Í', 'I'), 'Ó', 'O'), 'Ú', 'U') = @MUNICIPIO) AND ESTADO = @ESTADO GROUP BY COLONIA,MUNICIPIO ORDER BY COLONIA", sepomex);
            return sql;
        }

        private string queryCps(string estado, string municipio, string colonia) {
            // GROUP BY CODIGO_POSTAL returns each code once, even when several matching rows share
            // it.
            string sepomex = FormatTableDatabase.getTableErp("SEPOMEX");
            string sql = string.Format(@"SELECT CODIGO_POSTAL as CodigoPostal FROM {0} WHERE replace(replace(replace(replace(replace(UPPER(COLONIA), 'Á', 'A'), 'É', 'E'), 'Í', 'I'), 'Ó', 'O'), 'Ú', 'U')= @COLONIA AND ESTADO = @ESTADO AND replace(replace(replace(replace(replace(UPPER(MUNICIPIO), 'Á', 'A'), 'É', 'E'), 'Í', 'I'), 'Ó', 'O'), 'Ú', 'U')= @MUNICIPIO  GROUP BY CODIGO_POSTAL ORDER BY CODIGO_POSTAL", sepomex);
            return sql;
        }
    }
}
