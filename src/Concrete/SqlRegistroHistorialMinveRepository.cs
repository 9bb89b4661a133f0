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
        /// registro.Id is not used: the row gets its own identity.
        /// </summary>
        public bool save(KardexSae7 registro)
        {
            string table = FormatTableDatabase.getTableErp("HistorialMinve");
            string sql = string.Format("INSERT INTO {0}(CVE_ART,ALMACEN,NUM_MOV,CVE_CPTO,FECHA_DOCU,TIPO_DOC,REFER,CLAVE_CLPV,VEND,CANT,CANT_COST,PRECIO,COSTO,AFEC_COI,CVE_OBS,REG_SERIE,UNI_VENTA,E_LTPD,EXIST_G,EXISTENCIA,TIPO_PROD,FACTOR_CON,FECHAELAB,CTLPOL,CVE_FOLIO,SIGNO,COSTEADO,COSTO_PROM_INI,COSTO_PROM_FIN,COSTO_PROM_GRAL,DESDE_INVE,MOV_ENLAZADO) VALUES(@CVE_ART,@ALMACEN,@NUM_MOV,@CVE_CPTO,@FECHA_DOCU,@TIPO_DOC,@REFER,@CLAVE_CLPV,@VEND,@CANT,@CANT_COST,@PRECIO,@COSTO,@AFEC_COI,@CVE_OBS,@REG_SERIE,@UNI_VENTA,@E_LTPD,@EXIST_G,@EXISTENCIA,@TIPO_PROD,@FACTOR_CON,@FECHAELAB,@CTLPOL,@CVE_FOLIO,@SIGNO,@COSTEADO,@COSTO_PROM_INI,@COSTO_PROM_FIN,@COSTO_PROM_GRAL,@DESDE_INVE,@MOV_ENLAZADO)", table);
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_ART", registro.CVE_ART ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@ALMACEN", registro.ALMACEN));
            parameters.Add(new SqlParameter("@NUM_MOV", registro.NUM_MOV));
            parameters.Add(new SqlParameter("@CVE_CPTO", registro.CVE_CPTO));
            parameters.Add(new SqlParameter("@FECHA_DOCU", date(registro.FECHA_DOCU)));
            parameters.Add(new SqlParameter("@TIPO_DOC", registro.TIPO_DOC ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@REFER", registro.REFER ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@CLAVE_CLPV", registro.CLAVE_CLPV ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@VEND", registro.VEND ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@CANT", registro.CANT));
            parameters.Add(new SqlParameter("@CANT_COST", registro.CANT_COST));
            parameters.Add(new SqlParameter("@PRECIO", registro.PRECIO));
            parameters.Add(new SqlParameter("@COSTO", registro.COSTO));
            parameters.Add(new SqlParameter("@AFEC_COI", registro.AFEC_COI ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@CVE_OBS", registro.CVE_OBS.HasValue ? (object)registro.CVE_OBS.Value : DBNull.Value));
            parameters.Add(new SqlParameter("@REG_SERIE", registro.REG_SERIE));
            parameters.Add(new SqlParameter("@UNI_VENTA", registro.UNI_VENTA ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@E_LTPD", registro.E_LTPD));
            parameters.Add(new SqlParameter("@EXIST_G", registro.EXIST_G));
            parameters.Add(new SqlParameter("@EXISTENCIA", registro.EXISTENCIA));
            parameters.Add(new SqlParameter("@TIPO_PROD", registro.TIPO_PROD ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@FACTOR_CON", registro.FACTOR_CON));
            parameters.Add(new SqlParameter("@FECHAELAB", date(registro.FECHAELAB)));
            parameters.Add(new SqlParameter("@CTLPOL", registro.CTLPOL.HasValue ? (object)registro.CTLPOL.Value : DBNull.Value));
            parameters.Add(new SqlParameter("@CVE_FOLIO", registro.CVE_FOLIO ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@SIGNO", registro.SIGNO));
            parameters.Add(new SqlParameter("@COSTEADO", registro.COSTEADO ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@COSTO_PROM_INI", registro.COSTO_PROM_INI));
            parameters.Add(new SqlParameter("@COSTO_PROM_FIN", registro.COSTO_PROM_FIN));
            parameters.Add(new SqlParameter("@COSTO_PROM_GRAL", registro.COSTO_PROM_GRAL));
            parameters.Add(new SqlParameter("@DESDE_INVE", registro.DESDE_INVE ?? (object)DBNull.Value));
            parameters.Add(new SqlParameter("@MOV_ENLAZADO", registro.MOV_ENLAZADO));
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
                KardexSae7 registro = new KardexSae7();
                registro.Id = MyHelpers.parseToInt(dataReader, "Id");
                registro.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
                registro.ALMACEN = MyHelpers.parseToInt(dataReader, "ALMACEN");
                registro.NUM_MOV = MyHelpers.parseToInt(dataReader, "NUM_MOV");
                registro.CVE_CPTO = MyHelpers.parseToInt(dataReader, "CVE_CPTO");
                registro.FECHA_DOCU = MyHelpers.parseToDate(dataReader, "FECHA_DOCU");
                registro.TIPO_DOC = MyHelpers.parseToString(dataReader, "TIPO_DOC");
                registro.REFER = MyHelpers.parseToString(dataReader, "REFER");
                registro.CLAVE_CLPV = MyHelpers.parseToString(dataReader, "CLAVE_CLPV");
                registro.VEND = MyHelpers.parseToString(dataReader, "VEND");
                registro.CANT = MyHelpers.parseToFloat(dataReader, "CANT");
                registro.CANT_COST = MyHelpers.parseToFloat(dataReader, "CANT_COST");
                registro.PRECIO = MyHelpers.parseToFloat(dataReader, "PRECIO");
                registro.COSTO = MyHelpers.parseToFloat(dataReader, "COSTO");
                registro.AFEC_COI = MyHelpers.parseToString(dataReader, "AFEC_COI");
                registro.CVE_OBS = MyHelpers.parseToInt(dataReader, "CVE_OBS");
                registro.REG_SERIE = MyHelpers.parseToInt(dataReader, "REG_SERIE");
                registro.UNI_VENTA = MyHelpers.parseToString(dataReader, "UNI_VENTA");
                registro.E_LTPD = MyHelpers.parseToInt(dataReader, "E_LTPD");
                registro.EXIST_G = MyHelpers.parseToFloat(dataReader, "EXIST_G");
                registro.EXISTENCIA = MyHelpers.parseToFloat(dataReader, "EXISTENCIA");
                registro.TIPO_PROD = MyHelpers.parseToString(dataReader, "TIPO_PROD");
                registro.FACTOR_CON = MyHelpers.parseToFloat(dataReader, "FACTOR_CON");
                registro.FECHAELAB = MyHelpers.parseToDate(dataReader, "FECHAELAB");
                registro.CTLPOL = MyHelpers.parseToInt(dataReader, "CTLPOL");
                registro.CVE_FOLIO = MyHelpers.parseToString(dataReader, "CVE_FOLIO");
                registro.SIGNO = MyHelpers.parseToInt(dataReader, "SIGNO");
                registro.COSTEADO = MyHelpers.parseToString(dataReader, "COSTEADO");
                registro.COSTO_PROM_INI = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_INI");
                registro.COSTO_PROM_FIN = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_FIN");
                registro.COSTO_PROM_GRAL = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_GRAL");
                registro.DESDE_INVE = MyHelpers.parseToString(dataReader, "DESDE_INVE");
                registro.MOV_ENLAZADO = MyHelpers.parseToInt(dataReader, "MOV_ENLAZADO");
                registros.Add(registro);
            }, null);
            return registros;
        }

        /// <summary>
        /// DateTime.MinValue (no date) is stored as NULL.
        /// </summary>
        private object date(DateTime value)
        {
            return value == DateTime.MinValue ? DBNull.Value : (object)value;
        }
    }
}
