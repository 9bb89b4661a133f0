using Model.Abstract;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    /// <summary>
    /// Copies of the kardex rows in the ERP table HistorialMinve, waiting to be sent to the linked
    /// ERP. New rows start with Procesado = 0.
    /// </summary>
    public class SqlRegistroHistorialMinveRepository : IRegistroHistorialMinveRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlRegistroHistorialMinveRepository(ISqlConnectionDB connectionSql = null)
        {
            this.connectionSql = connectionSql ?? new SqlConnectionDB();
        }

        public IEnumerable<KardexSae7> getRegistros()
        {
            string table = FormatTableDatabase.getTableErp("HistorialMinve");
            return getRegistrosBy(string.Format("SELECT * FROM {0} ORDER BY Id", table));
        }

        /// <summary>
        /// Oldest first; each row comes back with its Id, which updateAsProcesado uses.
        /// </summary>
        public IEnumerable<KardexSae7> getRegistrosNoProcesados()
        {
            string table = FormatTableDatabase.getTableErp("HistorialMinve");
            return getRegistrosBy(string.Format("SELECT * FROM {0} WHERE Procesado=0 ORDER BY Id", table));
        }

        /// <summary>
        /// registro.Id is not used: the row gets its own identity. DateTime.MinValue dates are stored
        /// as NULL.
        /// </summary>
        public bool save(KardexSae7 registro)
        {
            string table = FormatTableDatabase.getTableErp("HistorialMinve");
            string sql = SqlKardexSae7Repository.queryInsert(table);
            List<IDataParameter> parameters = SqlKardexSae7Repository.getParameters(registro, true);
            int affected = connectionSql.nonQuery(sql, parameters);
            return affected > 0;
        }

        public bool updateAsProcesado(KardexSae7 registro)
        {
            string table = FormatTableDatabase.getTableErp("HistorialMinve");
            string sql = string.Format("UPDATE {0} SET Procesado=1 WHERE Id=@Id", table);
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@Id", registro.Id));
            int affected = connectionSql.nonQuery(sql, parameters);
            return affected > 0;
        }

        private List<KardexSae7> getRegistrosBy(string sql)
        {
            List<KardexSae7> registros = new List<KardexSae7>();
            connectionSql.query(sql, (dataReader) =>
            {
                registros.Add(SqlKardexSae7Repository.readKardex(dataReader));
            }, null);
            return registros;
        }
    }
}
