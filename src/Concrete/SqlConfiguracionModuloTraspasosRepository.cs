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
    /// Folio prefixes and counters of the transfer module, one record in the ERP table
    /// ConfiguracionModuloTraspasos.
    /// </summary>
    public class SqlConfiguracionModuloTraspasosRepository : IConfiguracionModuloTraspasosRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlConfiguracionModuloTraspasosRepository(ISqlConnectionDB connectionSql = null)
        {
            // A null argument falls back to a new SqlConnectionDB.
            this.connectionSql = connectionSql ?? new SqlConnectionDB();
        }

        /// <summary>
        /// The record with the lowest Id, or null when there is none.
        /// </summary>
        public ConfiguracionModuloTraspasos getFirst()
        {
            string table = FormatTableDatabase.getTableErp("ConfiguracionModuloTraspasos");
            // ORDER BY Id makes "first" the lowest Id. Without it, TOP 1 could return any record.
            string sql = string.Format("SELECT TOP 1 * FROM {0} ORDER BY Id", table);
            ConfiguracionModuloTraspasos config = null;
            connectionSql.query(sql, (dataReader) =>
            {
                config = new ConfiguracionModuloTraspasos();
                config.Id = MyHelpers.parseToInt(dataReader, "Id");
                config.Folio = MyHelpers.parseToString(dataReader, "Folio");
                config.ConsecutivoFolio = MyHelpers.parseToInt(dataReader, "ConsecutivoFolio");
                config.FolioCancelacion = MyHelpers.parseToString(dataReader, "FolioCancelacion");
                config.ConsecutivoFolioCancelacion = MyHelpers.parseToInt(dataReader, "ConsecutivoFolioCancelacion");
            }, null);
            return config;
        }

        public bool update(ConfiguracionModuloTraspasos config)
        {
            string table = FormatTableDatabase.getTableErp("ConfiguracionModuloTraspasos");
            string sql = string.Format("UPDATE {0} SET Folio=@Folio,ConsecutivoFolio=@ConsecutivoFolio,FolioCancelacion=@FolioCancelacion,ConsecutivoFolioCancelacion=@ConsecutivoFolioCancelacion WHERE Id=@Id", table);
            List<IDataParameter> parameters = getParameters(config);
            // @Id is added only here because the INSERT in save does not use it.
            parameters.Add(new SqlParameter("@Id", config.Id));
            int affected = connectionSql.nonQuery(sql, parameters);
            // False when no record has config.Id, e.g. an Id still 0 from a config that was never
            // saved.
            return affected > 0;
        }

        public bool exist()
        {
            string table = FormatTableDatabase.getTableErp("ConfiguracionModuloTraspasos");
            // COUNT(*) always returns exactly one row, so the callback runs once, and a count of 0
            // gives false.
            string sql = string.Format("SELECT COUNT(*) AS Count FROM {0}", table);
            bool exist = false;
            connectionSql.query(sql, (dataReader) =>
            {
                exist = MyHelpers.parseToInt(dataReader, "Count") > 0;
            }, null);
            return exist;
        }

        /// <summary>
        /// The new record's Id is written back to config.
        /// </summary>
        public bool save(ConfiguracionModuloTraspasos config)
        {
            string table = FormatTableDatabase.getTableErp("ConfiguracionModuloTraspasos");
            string sql = string.Format("INSERT INTO {0}(Folio,ConsecutivoFolio,FolioCancelacion,ConsecutivoFolioCancelacion) VALUES(@Folio,@ConsecutivoFolio,@FolioCancelacion,@ConsecutivoFolioCancelacion)", table);
            // A result of 0 or less is treated as failure, and config.Id is then left as it was.
            int id = connectionSql.nonQueryScalar(sql, getParameters(config));
            if (id > 0)
            {
                config.Id = id;
            }
            return id > 0;
        }

        private List<IDataParameter> getParameters(ConfiguracionModuloTraspasos config)
        {
            List<IDataParameter> parameters = new List<IDataParameter>();
            // A SqlParameter whose Value is null is treated as not supplied and the command fails.
            // DBNull.Value is what stores NULL.
            parameters.Add(new SqlParameter("@Folio", config.Folio ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@ConsecutivoFolio", config.ConsecutivoFolio));
            parameters.Add(new SqlParameter("@FolioCancelacion", config.FolioCancelacion ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@ConsecutivoFolioCancelacion", config.ConsecutivoFolioCancelacion));
            return parameters;
        }
    }
}
