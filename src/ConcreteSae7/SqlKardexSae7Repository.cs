/*
 * Writes stock movements to the SAE table MINVE and finds one by its document and values; it also
 * lends its statement code to the ERP's HistorialMinve copy. save joins queryInsert on getTable
 * with getParameters, getBy runs a TOP 1 search, and readKardex maps rows back. queryInsert,
 * getParameters and readKardex are internal and static, so SqlRegistroHistorialMinveRepository can
 * run the same INSERT and mapping on its own table, with minDateAsNull set there. The table comes
 * only from getTable, so a subclass that overrides it moves both saves and searches.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.ConcreteSae7
{
    /// <summary>
    /// Kardex (stock movement) rows of the SAE MINVE table: one row per movement, keyed by NUM_MOV
    /// and grouped per document by CVE_FOLIO.
    /// </summary>
    public class SqlKardexSae7Repository : IKardexSae7Repository
    {
        /// <summary>
        /// Set once by the constructor; every call of save and getBy uses it.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        public SqlKardexSae7Repository(ISqlConnectionDB connectionSql = null)
        {
            // A null argument, which is the default, makes a new SqlConnectionDB.
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// The table the movements go to; SqlMinveErpRepository gives the ERP's own kardex.
        /// </summary>
        protected virtual string getTable()
        {
            // save and getBy both take the table from here, so an override changes where movements
            // are written and where they are searched.
            return FormatTableDatabase.getTableSae("MINVE");
        }

        /// <summary>
        /// Inserts the movement; errors are written to the console and give false.
        /// </summary>
        public bool save(KardexSae7 kardex)
        {
            bool result = false;
            try
            {
                string query = querySave();
                // minDateAsNull is false here, so DateTime.MinValue dates are sent as they are.
                // The HistorialMinve copy sends them as NULL instead.
                List<IDataParameter> parameters = getParameters(kardex, false);
                int affected = connectionSql.nonQuery(query, parameters);
                // A single-row INSERT reports 1 affected row.
                result = affected >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return result;
        }

        /// <summary>
        /// The first movement of the document (REFER) with that article, type, concept, quantity and
        /// price; null when there is none.
        /// </summary>
        public KardexSae7 getBy(ParametrosBusquedaKardex parametrosBusqueda)
        {
            KardexSae7 kardex = null;
            // All six fields must match, and CANT and PRECIO are compared for equality with the
            // stored numbers. Among several matches, ORDER BY NUM_MOV with TOP 1 keeps the one
            // with the lowest movement number.
            string query = string.Format("SELECT TOP 1 * FROM {0} WHERE REFER=@REFER AND CVE_ART=@CVE_ART AND TIPO_DOC=@TIPO_DOC " +
                "AND CVE_CPTO=@CVE_CPTO AND CANT=@CANT AND PRECIO=@PRECIO ORDER BY NUM_MOV", getTable());
            List<IDataParameter> parameters = new List<IDataParameter>();
            // The casts to object let ?? put DBNull.Value in place of a null value, since both
            // sides need a common type.
            parameters.Add(new SqlParameter("@REFER", (object)parametrosBusqueda.REFER ?? DBNull.Value));
            parameters.Add(new SqlParameter("@CVE_ART", (object)parametrosBusqueda.CVE_ART ?? DBNull.Value));
            parameters.Add(new SqlParameter("@TIPO_DOC", (object)parametrosBusqueda.TIPO_DOC ?? DBNull.Value));
            parameters.Add(new SqlParameter("@CVE_CPTO", parametrosBusqueda.CVE_CPTO));
            parameters.Add(new SqlParameter("@CANT", parametrosBusqueda.CANT));
            parameters.Add(new SqlParameter("@PRECIO", parametrosBusqueda.PRECIO));
            connectionSql.query(query, (dataReader) =>
            {
                // Runs at most once because of TOP 1; with no matching row, kardex stays null.
                kardex = readKardex(dataReader);
            }, parameters);
            return kardex;
        }

        private string querySave()
        {
            // Builds the statement on getTable, so an overridden table gets the same columns.
            return queryInsert(getTable());
        }

        /// <summary>
        /// INSERT of every MINVE column but Id into table, one parameter per column (getParameters);
        /// also used for the ERP's copy HistorialMinve.
        /// </summary>
        internal static string queryInsert(string table)
        {
            // 32 columns, each with a parameter of the same name built in getParameters; Id is not
            // in the list. The list must have no spaces after its commas, because the parameter
            // names are made from it by text replacement.
            string columns = "CVE_ART,ALMACEN,NUM_MOV,CVE_CPTO,FECHA_DOCU,TIPO_DOC,REFER,CLAVE_CLPV,VEND,CANT,CANT_COST,PRECIO,COSTO," +
                "AFEC_COI,CVE_OBS,REG_SERIE,UNI_VENTA,E_LTPD,EXIST_G,EXISTENCIA,TIPO_PROD,FACTOR_CON,FECHAELAB,CTLPOL,CVE_FOLIO," +
                "SIGNO,COSTEADO,COSTO_PROM_INI,COSTO_PROM_FIN,COSTO_PROM_GRAL,DESDE_INVE,MOV_ENLAZADO";
            // Replace turns each comma into ",@" and the format adds the first "@", so
            // "CVE_ART,ALMACEN" becomes "@CVE_ART,@ALMACEN". A new column therefore needs a
            // parameter of the same name in getParameters, or the INSERT refers to a variable that
            // is never declared.
            string query = string.Format("INSERT INTO {0}({1}) VALUES(@{2})", table, columns, columns.Replace(",", ",@"));
            return query;
        }

        /// <summary>
        /// With minDateAsNull, a DateTime.MinValue date (no date) goes as NULL; without it, as it is.
        /// </summary>
        internal static List<IDataParameter> getParameters(KardexSae7 kardex, bool minDateAsNull)
        {
            List<IDataParameter> parameters = new List<IDataParameter>();
            // Fields written with ?? go as DBNull.Value when they are null; the others are sent as
            // they are.
            parameters.Add(new SqlParameter("@CVE_ART", (object)kardex.CVE_ART ?? DBNull.Value));
            parameters.Add(new SqlParameter("@ALMACEN", kardex.ALMACEN));
            parameters.Add(new SqlParameter("@NUM_MOV", kardex.NUM_MOV));
            parameters.Add(new SqlParameter("@CVE_CPTO", kardex.CVE_CPTO));
            // Both dates pass through date, the only place where minDateAsNull is used.
            parameters.Add(new SqlParameter("@FECHA_DOCU", date(kardex.FECHA_DOCU, minDateAsNull)));
            parameters.Add(new SqlParameter("@TIPO_DOC", (object)kardex.TIPO_DOC ?? DBNull.Value));
            parameters.Add(new SqlParameter("@REFER", (object)kardex.REFER ?? DBNull.Value));
            parameters.Add(new SqlParameter("@CLAVE_CLPV", (object)kardex.CLAVE_CLPV ?? DBNull.Value));
            parameters.Add(new SqlParameter("@VEND", (object)kardex.VEND ?? DBNull.Value));
            parameters.Add(new SqlParameter("@CANT", kardex.CANT));
            parameters.Add(new SqlParameter("@CANT_COST", kardex.CANT_COST));
            parameters.Add(new SqlParameter("@PRECIO", kardex.PRECIO));
            parameters.Add(new SqlParameter("@COSTO", kardex.COSTO));
            parameters.Add(new SqlParameter("@AFEC_COI", (object)kardex.AFEC_COI ?? DBNull.Value));
            parameters.Add(new SqlParameter("@CVE_OBS", (object)kardex.CVE_OBS ?? DBNull.Value));
            parameters.Add(new SqlParameter("@REG_SERIE", kardex.REG_SERIE));
            parameters.Add(new SqlParameter("@UNI_VENTA", (object)kardex.UNI_VENTA ?? DBNull.Value));
            parameters.Add(new SqlParameter("@E_LTPD", kardex.E_LTPD));
            parameters.Add(new SqlParameter("@EXIST_G", kardex.EXIST_G));
            parameters.Add(new SqlParameter("@EXISTENCIA", kardex.EXISTENCIA));
            parameters.Add(new SqlParameter("@TIPO_PROD", (object)kardex.TIPO_PROD ?? DBNull.Value));
            parameters.Add(new SqlParameter("@FACTOR_CON", kardex.FACTOR_CON));
            parameters.Add(new SqlParameter("@FECHAELAB", date(kardex.FECHAELAB, minDateAsNull)));
            parameters.Add(new SqlParameter("@CTLPOL", (object)kardex.CTLPOL ?? DBNull.Value));
            parameters.Add(new SqlParameter("@CVE_FOLIO", (object)kardex.CVE_FOLIO ?? DBNull.Value));
            parameters.Add(new SqlParameter("@SIGNO", kardex.SIGNO));
            parameters.Add(new SqlParameter("@COSTEADO", (object)kardex.COSTEADO ?? DBNull.Value));
            parameters.Add(new SqlParameter("@COSTO_PROM_INI", kardex.COSTO_PROM_INI));
            parameters.Add(new SqlParameter("@COSTO_PROM_FIN", kardex.COSTO_PROM_FIN));
            parameters.Add(new SqlParameter("@COSTO_PROM_GRAL", kardex.COSTO_PROM_GRAL));
            parameters.Add(new SqlParameter("@DESDE_INVE", (object)kardex.DESDE_INVE ?? DBNull.Value));
            parameters.Add(new SqlParameter("@MOV_ENLAZADO", kardex.MOV_ENLAZADO));
            return parameters;
        }

        private static object date(DateTime value, bool minDateAsNull)
        {
            // NULL only when both conditions hold: with minDateAsNull true, DateTime.MinValue
            // gives DBNull.Value. Any other date, or any date with the flag false, is boxed and
            // sent as it is.
            return minDateAsNull && value == DateTime.MinValue ? DBNull.Value : (object)value;
        }

        internal static KardexSae7 readKardex(IDataReader dataReader)
        {
            KardexSae7 kardex = new KardexSae7();
            // Id is read for the HistorialMinve rows, where updateAsProcesado uses it to mark each
            // one.
            kardex.Id = MyHelpers.parseToInt(dataReader, "Id");
            kardex.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
            kardex.ALMACEN = MyHelpers.parseToInt(dataReader, "ALMACEN");
            kardex.NUM_MOV = MyHelpers.parseToInt(dataReader, "NUM_MOV");
            kardex.CVE_CPTO = MyHelpers.parseToInt(dataReader, "CVE_CPTO");
            kardex.FECHA_DOCU = MyHelpers.parseToDate(dataReader, "FECHA_DOCU");
            kardex.TIPO_DOC = MyHelpers.parseToString(dataReader, "TIPO_DOC");
            kardex.REFER = MyHelpers.parseToString(dataReader, "REFER");
            kardex.CLAVE_CLPV = MyHelpers.parseToString(dataReader, "CLAVE_CLPV");
            kardex.VEND = MyHelpers.parseToString(dataReader, "VEND");
            kardex.CANT = MyHelpers.parseToFloat(dataReader, "CANT");
            kardex.CANT_COST = MyHelpers.parseToFloat(dataReader, "CANT_COST");
            kardex.PRECIO = MyHelpers.parseToFloat(dataReader, "PRECIO");
            kardex.COSTO = MyHelpers.parseToFloat(dataReader, "COSTO");
            kardex.AFEC_COI = MyHelpers.parseToString(dataReader, "AFEC_COI");
            kardex.CVE_OBS = MyHelpers.parseToInt(dataReader, "CVE_OBS");
            kardex.REG_SERIE = MyHelpers.parseToInt(dataReader, "REG_SERIE");
            kardex.UNI_VENTA = MyHelpers.parseToString(dataReader, "UNI_VENTA");
            kardex.E_LTPD = MyHelpers.parseToInt(dataReader, "E_LTPD");
            kardex.EXIST_G = MyHelpers.parseToFloat(dataReader, "EXIST_G");
            kardex.EXISTENCIA = MyHelpers.parseToFloat(dataReader, "EXISTENCIA");
            kardex.TIPO_PROD = MyHelpers.parseToString(dataReader, "TIPO_PROD");
            kardex.FACTOR_CON = MyHelpers.parseToFloat(dataReader, "FACTOR_CON");
            kardex.FECHAELAB = MyHelpers.parseToDate(dataReader, "FECHAELAB");
            kardex.CTLPOL = MyHelpers.parseToInt(dataReader, "CTLPOL");
            kardex.CVE_FOLIO = MyHelpers.parseToString(dataReader, "CVE_FOLIO");
            kardex.SIGNO = MyHelpers.parseToInt(dataReader, "SIGNO");
            kardex.COSTEADO = MyHelpers.parseToString(dataReader, "COSTEADO");
            kardex.COSTO_PROM_INI = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_INI");
            kardex.COSTO_PROM_FIN = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_FIN");
            kardex.COSTO_PROM_GRAL = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_GRAL");
            kardex.DESDE_INVE = MyHelpers.parseToString(dataReader, "DESDE_INVE");
            kardex.MOV_ENLAZADO = MyHelpers.parseToInt(dataReader, "MOV_ENLAZADO");
            return kardex;
        }
    }
}
