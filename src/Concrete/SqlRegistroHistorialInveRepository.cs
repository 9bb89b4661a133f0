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
    /// Stock changes in the ERP table HistorialInve, waiting to be copied to the warehouse tables of
    /// the linked ERP (SqlUpdaterInventario). New rows start with Procesado = 0.
    /// </summary>
    public class SqlRegistroHistorialInveRepository : IRegistroHistorialInveRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlRegistroHistorialInveRepository(ISqlConnectionDB connectionSql = null)
        {
            this.connectionSql = connectionSql ?? new SqlConnectionDB();
        }

        public IEnumerable<RegistroHistorialInve> getRegistros()
        {
            string table = FormatTableDatabase.getTableErp("HistorialInve");
            return getRegistrosBy(string.Format("SELECT * FROM {0} ORDER BY Id", table));
        }

        /// <summary>
        /// Oldest first, so they are applied in the order they happened.
        /// </summary>
        public IEnumerable<RegistroHistorialInve> getRegistrosNoProcesados()
        {
            string table = FormatTableDatabase.getTableErp("HistorialInve");
            return getRegistrosBy(string.Format("SELECT * FROM {0} WHERE Procesado=0 ORDER BY Id", table));
        }

        /// <summary>
        /// Fecha takes the server time; DateTime.MinValue dates are stored as NULL.
        /// </summary>
        public bool save(RegistroHistorialInve registro)
        {
            string table = FormatTableDatabase.getTableErp("HistorialInve");
            string sql = string.Format("INSERT INTO {0}(CVE_ART,EXIST,COSTO_PROM,ULT_COSTO,FCH_ULTCOM,FCH_ULTVTA,Fecha) VALUES(@CVE_ART,@EXIST,@COSTO_PROM,@ULT_COSTO,@FCH_ULTCOM,@FCH_ULTVTA,GETDATE())", table);
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_ART", registro.CVE_ART ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@EXIST", registro.EXIST));
            parameters.Add(new SqlParameter("@COSTO_PROM", registro.COSTO_PROM));
            parameters.Add(new SqlParameter("@ULT_COSTO", registro.ULT_COSTO));
            parameters.Add(new SqlParameter("@FCH_ULTCOM", registro.FCH_ULTCOM == DateTime.MinValue ? DBNull.Value : (object)registro.FCH_ULTCOM));
            parameters.Add(new SqlParameter("@FCH_ULTVTA", registro.FCH_ULTVTA == DateTime.MinValue ? DBNull.Value : (object)registro.FCH_ULTVTA));
            int affected = connectionSql.nonQuery(sql, parameters);
            return affected > 0;
        }

        /// <summary>
        /// The entity carries no Id, so this marks the oldest pending row of the article: applying
        /// getRegistrosNoProcesados in order marks each row in turn.
        /// </summary>
        public bool updateAsProcesado(RegistroHistorialInve registro)
        {
            string table = FormatTableDatabase.getTableErp("HistorialInve");
            string sql = string.Format("UPDATE {0} SET Procesado=1 WHERE Id=(SELECT MIN(Id) FROM {0} WHERE CVE_ART=@CVE_ART AND Procesado=0)", table);
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_ART", registro.CVE_ART ?? (object)DBNull.Value));
            int affected = connectionSql.nonQuery(sql, parameters);
            return affected > 0;
        }

        private List<RegistroHistorialInve> getRegistrosBy(string sql)
        {
            List<RegistroHistorialInve> registros = new List<RegistroHistorialInve>();
            connectionSql.query(sql, (dataReader) =>
            {
                RegistroHistorialInve registro = new RegistroHistorialInve();
                registro.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
                registro.EXIST = MyHelpers.parseToFloat(dataReader, "EXIST");
                registro.COSTO_PROM = MyHelpers.parseToFloat(dataReader, "COSTO_PROM");
                registro.ULT_COSTO = MyHelpers.parseToFloat(dataReader, "ULT_COSTO");
                // A NULL date reads back as DateTime.MinValue.
                registro.FCH_ULTCOM = MyHelpers.parseToDate(dataReader, "FCH_ULTCOM");
                registro.FCH_ULTVTA = MyHelpers.parseToDate(dataReader, "FCH_ULTVTA");
                registros.Add(registro);
            }, null);
            return registros;
        }
    }
}
