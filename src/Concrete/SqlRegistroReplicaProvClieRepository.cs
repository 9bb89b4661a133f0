/*
 * Keeps a history of supplier and client replication events in the ERP table
 * HistorialReplicaProvClie. save adds a row stamped by the database clock. getRegistros returns
 * the rows still pending, and searchRegistro finds one row by folio, entity type and action type.
 * update changes the processed state of a row by its Id. Both reads map columns through
 * readRegistro, and every method opens its own SqlConnectionDB.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlRegistroReplicaProvClieRepository : IRegistroReplicaProvClieRepository
    {
        public IEnumerable<RegistroReplicaProvClie> getRegistros()
        {
            List<RegistroReplicaProvClie> registros = new List<RegistroReplicaProvClie>();
            string sql = querySelect();

            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();

            // querySelect restricts the rows to those with Procesado = 0, so only unprocessed
            // entries come back.
            sqlConnectionDB.query(sql, (dataReader) => {
                RegistroReplicaProvClie registro = new RegistroReplicaProvClie();
                readRegistro(registro, dataReader);
                registros.Add(registro);
            }, null);

            return registros;
        }

        public RegistroReplicaProvClie searchRegistro(string folio, TipoEntidadProvClie tipoEntidad, TipoAccionProvClie tipoAccion)
        {
            RegistroReplicaProvClie registro = null;
            string sql = querySearch();

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@Folio", folio));
            // Both enums are cast to int so the query compares their numeric values with the
            // stored columns.
            parameters.Add(new SqlParameter("@TipoEntidad", (int)tipoEntidad));
            parameters.Add(new SqlParameter("@TipoAccion", (int)tipoAccion));

            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();

            // Each row read replaces registro, so with several matches the last row wins. The
            // result stays null when nothing matches.
            sqlConnectionDB.query(sql, (dataReader) => {
                registro = new RegistroReplicaProvClie();
                readRegistro(registro, dataReader);                    
            }, parameters);

            return registro;
        }

        public bool save(RegistroReplicaProvClie registro)
        {
            bool save = false;
            string sql = querySave();

            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();

            List<IDataParameter> parameters = new List<IDataParameter>();
            // Id and Fecha are not bound: the INSERT omits Id, and Fecha is filled by GETDATE() on
            // the server.
            parameters.Add(new SqlParameter("@Folio", registro.Folio));
            parameters.Add(new SqlParameter("@TipoEntidad", registro.TipoEntidad));
            parameters.Add(new SqlParameter("@TipoAccion", registro.TipoAccion));
            parameters.Add(new SqlParameter("@TipoProcesado", registro.TipoProcesado));
            parameters.Add(new SqlParameter("@Tag", registro.Tag));

            int result = sqlConnectionDB.nonQuery(sql, parameters);

            // True only when the insert reported at least one affected row.
            if(result >= 1) {
                save = true;
            }

            return save;
        }

        public bool update(RegistroReplicaProvClie registro)
        {
            bool update = false;
            string sql = queryUpdate();

            SqlConnectionDB sqlConnectionDB = new SqlConnectionDB();

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@Id", registro.Id));
            // Only the Procesado column changes. The enum is cast to int, so for example a
            // processed state with value 1 stores 1.
            parameters.Add(new SqlParameter("@Procesado", (int)registro.TipoProcesado));

            int result = sqlConnectionDB.nonQuery(sql, parameters);

            if(result >= 1) {
                update = true;
            }

            return update;
        }

        private void readRegistro(RegistroReplicaProvClie registro, IDataReader dataReader)
        {
            // The third argument to parseToInt is 0 for each integer column. Casting an int to an
            // enum never fails, even when no member has that value.
            registro.Id = MyHelpers.parseToInt(dataReader, "Id", 0);
            registro.TipoEntidad= (TipoEntidadProvClie)MyHelpers.parseToInt(dataReader, "TipoEntidad", 0);
            registro.TipoAccion = (TipoAccionProvClie)MyHelpers.parseToInt(dataReader, "TipoAccion", 0);
            // The stored column is named Procesado but fills the TipoProcesado property;
            // queryUpdate writes the same column.
            registro.TipoProcesado = (TipoProcesadoProvClie)MyHelpers.parseToInt(dataReader, "Procesado", 0);
            registro.Tag = MyHelpers.parseToString(dataReader, "Tag");
            registro.Folio = MyHelpers.parseToString(dataReader, "Folio");
            registro.Fecha = MyHelpers.parseToDate(dataReader, "Fecha");
        }

        private string querySelect()
        {
            string table = FormatTableDatabase.getTableErp("HistorialReplicaProvClie");
            string sql = string.Format(@"SELECT * FROM {0} WHERE Procesado=0", table);

            return sql;
        }

        private string querySearch()
        {
            string table = FormatTableDatabase.getTableErp("HistorialReplicaProvClie");
            // Each piece ends with a space so the concatenation reads "... WHERE Folio=@Folio AND
            // TipoEntidad = @TipoEntidad AND TipoAccion = @TipoAccion ".
            string sql = string.Format(@"SELECT * FROM {0} WHERE Folio=@Folio ", table);
            sql += "AND TipoEntidad = @TipoEntidad ";
            sql += "AND TipoAccion = @TipoAccion ";

            return sql;
        }

        private string querySave()
        {
            string table = FormatTableDatabase.getTableErp("HistorialReplicaProvClie");

            string sql = "";
            sql += string.Format("INSERT INTO {0}(Folio,Fecha,TipoEntidad,TipoAccion,Procesado,Tag)", table);
            // The column list's closing parenthesis separates it from VALUES, so no space is
            // needed between the two pieces.
            sql += "VALUES (@Folio,GETDATE(),@TipoEntidad,@TipoAccion,@TipoProcesado,@Tag)";

            return sql;
        }

        private string queryUpdate()
        {
            string table = FormatTableDatabase.getTableErp("HistorialReplicaProvClie");
            string sql = string.Format(@"UPDATE {0} SET Procesado=@Procesado WHERE Id=@Id", table);

            return sql;
        }
    }
}
