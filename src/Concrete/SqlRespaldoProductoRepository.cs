/*
 * Copies product rows into a backup table and manages that copy. getProductos reads every column
 * of the table given by getTableSae("INVE") into RespaldoProducto objects, respaldar writes one
 * such object into the table given by getTableErp("INVEERP"), isEmpty counts the rows of that
 * second table, and vaciarInventarioRespaldo truncates it. Reading therefore uses one table, while
 * counting, inserting and truncating all use the other. The insert passes values in two ways: text
 * columns go as named SqlParameters, while numbers and dates are written straight into the SQL
 * text by queryInsert. Each public method creates its own SqlConnectionDB, so no connection is
 * kept between calls.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace Model.Concrete {
    public class SqlRespaldoProductoRepository:IRespaldoProductoRepository {

        /// <summary>
        /// Returns true when the INVEERP table has no rows. empty starts as true and is changed
        /// only inside the reader callback, so if the count query delivers no row at all the table
        /// is still reported as empty; a returned count of 3 sets empty to false.
        /// </summary>
        public bool isEmpty() {
            bool empty = true;
            string sql = querySqlCount();
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            connectionSql.query(sql, (dataReader) => {
                int count = MyHelpers.parseToInt(dataReader, "count");
                empty = count == 0;
            });
            return empty;
        }

        /// <summary>
        /// Thin public entry over insertar; the value returned is the affected-row count reported
        /// by nonQuery for the single-row INSERT.
        /// </summary>
        public int respaldar(RespaldoProducto producto) {
            int countFields = insertar(producto);
            return countFields;
        }

        /// <summary>
        /// Loads all rows of the getTableSae("INVE") table, with no filter or ordering, creating a
        /// new RespaldoProducto for each row delivered to the callback. Each column name must match
        /// that table exactly, and each value goes through the MyHelpers parser for its property's
        /// type: string, int, float or date.
        /// </summary>
        public IEnumerable<RespaldoProducto> getProductos() {
            List<RespaldoProducto> productos = new List<RespaldoProducto>();
            string sql = querySelect();
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            connectionSql.query(sql, (dataReader) => {
                RespaldoProducto producto = new RespaldoProducto();
                producto.CveArt = MyHelpers.parseToString(dataReader, "CVE_ART");
                producto.Descr = MyHelpers.parseToString(dataReader, "DESCR");
                producto.LinProd = MyHelpers.parseToString(dataReader, "LIN_PROD");
                producto.ConSerie = MyHelpers.parseToString(dataReader, "CON_SERIE");
                producto.UniMed = MyHelpers.parseToString(dataReader, "UNI_MED");
                producto.UniEmp = MyHelpers.parseToFloat(dataReader, "UNI_EMP");
                producto.CtrlAlm = MyHelpers.parseToString(dataReader, "CTRL_ALM");
                producto.TiemSurt = MyHelpers.parseToInt(dataReader, "TIEM_SURT");
                producto.StockMin = MyHelpers.parseToFloat(dataReader, "STOCK_MIN");
                producto.StockMax = MyHelpers.parseToFloat(dataReader, "STOCK_MAX");
                producto.TipCosteo = MyHelpers.parseToString(dataReader, "TIP_COSTEO");
                producto.NumMon = MyHelpers.parseToInt(dataReader, "NUM_MON");
                // FCH_ULTCOM, FCH_ULTVTA, VERSION_SINC and VERSION_SINC_FECHA_IMG are the four
                // date columns; queryInsert writes any of them that equals DateTime.MinValue back
                // as SQL NULL.
                producto.FchUltCom = MyHelpers.parseToDate(dataReader, "FCH_ULTCOM");
                producto.ComXRec = MyHelpers.parseToFloat(dataReader, "COMP_X_REC");
                producto.FchUltVta = MyHelpers.parseToDate(dataReader, "FCH_ULTVTA");
                producto.PendSurtir = MyHelpers.parseToFloat(dataReader, "PEND_SURT");
                producto.Exist = MyHelpers.parseToFloat(dataReader, "EXIST");
                producto.CostoProm = MyHelpers.parseToFloat(dataReader, "COSTO_PROM");
                producto.UltCosto = MyHelpers.parseToFloat(dataReader, "ULT_COSTO");
                producto.CveObs = MyHelpers.parseToInt(dataReader, "CVE_OBS");
                producto.TipoEle = MyHelpers.parseToString(dataReader, "TIPO_ELE");
                producto.UniAlt = MyHelpers.parseToString(dataReader, "UNI_ALT");
                producto.FacConv = MyHelpers.parseToFloat(dataReader, "FAC_CONV");
                producto.Apart = MyHelpers.parseToFloat(dataReader, "APART");
                producto.ConLote = MyHelpers.parseToString(dataReader, "CON_LOTE");
                producto.ConPedimento = MyHelpers.parseToString(dataReader, "CON_PEDIMENTO");
                producto.Peso = MyHelpers.parseToFloat(dataReader, "PESO");
                producto.Volumen = MyHelpers.parseToFloat(dataReader, "VOLUMEN");
                producto.CveEsqImpu = MyHelpers.parseToInt(dataReader, "CVE_ESQIMPU");
                producto.CveBita = MyHelpers.parseToInt(dataReader, "CVE_BITA");
                producto.VtasAnlC = MyHelpers.parseToFloat(dataReader, "VTAS_ANL_C");
                producto.VtasAnlM = MyHelpers.parseToFloat(dataReader, "VTAS_ANL_M");
                producto.CompAnlC = MyHelpers.parseToFloat(dataReader, "COMP_ANL_C");
                producto.CompAnlM = MyHelpers.parseToFloat(dataReader, "COMP_ANL_M");
                producto.Prefijo = MyHelpers.parseToString(dataReader, "PREFIJO");
                producto.Talla = MyHelpers.parseToString(dataReader, "TALLA");
                producto.Color = MyHelpers.parseToString(dataReader, "COLOR");
                producto.CuentCont = MyHelpers.parseToString(dataReader, "CUENT_CONT");
                producto.CveImagen = MyHelpers.parseToString(dataReader, "CVE_IMAGEN");
                producto.BlkCstExt = MyHelpers.parseToString(dataReader, "BLK_CST_EXT");
                producto.Status = MyHelpers.parseToString(dataReader, "STATUS");
                producto.ManIeps = MyHelpers.parseToString(dataReader, "MAN_IEPS");
                producto.AplManImp = MyHelpers.parseToInt(dataReader, "APL_MAN_IMP");
                producto.CuotaIeps = MyHelpers.parseToFloat(dataReader, "CUOTA_IEPS");
                producto.AplManIeps = MyHelpers.parseToString(dataReader, "APL_MAN_IEPS");
                producto.Uuid = MyHelpers.parseToString(dataReader, "UUID");
                producto.VersionSinc = MyHelpers.parseToDate(dataReader, "VERSION_SINC");
                producto.VersionSincFechaImg = MyHelpers.parseToDate(dataReader, "VERSION_SINC_FECHA_IMG");
                producto.CveProdServ = MyHelpers.parseToString(dataReader, "CVE_PRODSERV");
                producto.CveUnidad = MyHelpers.parseToString(dataReader, "CVE_UNIDAD");
                productos.Add(producto);
            });
            return productos;
        }

        private int insertar(RespaldoProducto item) {
            string sql = queryInsert(item);
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            List<IDataParameter> parameters = new List<IDataParameter>();
            // DESCR uses the same null-to-empty fallback as the others.
            parameters.Add(new SqlParameter("DESCR", (object)item.Descr ?? string.Empty));
            // SqlClient binds these by name, so the order of this list does not need to follow the
            // column order of the INSERT.
            parameters.Add(new SqlParameter("CVE_ART", (object)item.CveArt ?? string.Empty));
            parameters.Add(new SqlParameter("LIN_PROD", (object)item.LinProd ?? string.Empty));
            parameters.Add(new SqlParameter("CON_SERIE", (object)item.ConSerie ?? string.Empty));
            parameters.Add(new SqlParameter("UNI_MED", (object)item.UniMed ?? string.Empty));
            parameters.Add(new SqlParameter("CTRL_ALM", (object)item.CtrlAlm ?? string.Empty));
            parameters.Add(new SqlParameter("TIP_COSTEO", (object)item.TipCosteo ?? string.Empty));
            parameters.Add(new SqlParameter("TIPO_ELE", (object)item.TipoEle ?? string.Empty));
            parameters.Add(new SqlParameter("UNI_ALT", (object)item.UniAlt ?? string.Empty));
            parameters.Add(new SqlParameter("CON_LOTE", (object)item.ConLote ?? string.Empty));
            parameters.Add(new SqlParameter("CON_PEDIMENTO", (object)item.ConPedimento ?? string.Empty));
            parameters.Add(new SqlParameter("PREFIJO", (object)item.Prefijo ?? string.Empty));
            parameters.Add(new SqlParameter("TALLA", (object)item.Talla ?? string.Empty));
            parameters.Add(new SqlParameter("COLOR", (object)item.Color ?? string.Empty));
            parameters.Add(new SqlParameter("CUENT_CONT", (object)item.CuentCont ?? string.Empty));
            parameters.Add(new SqlParameter("CVE_IMAGEN", (object)item.CveImagen ?? string.Empty));
            parameters.Add(new SqlParameter("BLK_CST_EXT", (object)item.BlkCstExt ?? string.Empty));
            parameters.Add(new SqlParameter("STATUS", (object)item.Status ?? string.Empty));
            parameters.Add(new SqlParameter("MAN_IEPS", (object)item.ManIeps ?? string.Empty));
            parameters.Add(new SqlParameter("APL_MAN_IEPS", (object)item.AplManIeps ?? string.Empty));
            parameters.Add(new SqlParameter("UUID", (object)item.Uuid ?? string.Empty));
            parameters.Add(new SqlParameter("CVE_PRODSERV", (object)item.CveProdServ ?? string.Empty));
            parameters.Add(new SqlParameter("CVE_UNIDAD", (object)item.CveUnidad ?? string.Empty));
            // getProductos does not assign CVE_PROV or CVE_PROVCAT, so for an object read there
            // these two reach the insert with whatever value the object already held.
            parameters.Add(new SqlParameter("CVE_PROV", (object)item.CVE_PROV ?? string.Empty));
            parameters.Add(new SqlParameter("CVE_PROVCAT", (object)item.CVE_PROVCAT ?? string.Empty));
            // This count passes unchanged through respaldar back to the caller.
            int linesAffected = connectionSql.nonQuery(sql, parameters);
            return linesAffected;
        }

        /// <summary>
        /// Empties the INVEERP table with TRUNCATE TABLE, which removes all rows in one statement.
        /// The result of nonQuery is discarded, so the caller gets no count, and isEmpty reports
        /// true afterwards.
        /// </summary>
        public void vaciarInventarioRespaldo() {
            string sql = queryTruncate();
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            connectionSql.nonQuery(sql);
        }


        /// <summary>
        /// Uses the same getTableErp("INVEERP") name as the insert and the count, so truncating,
        /// inserting and counting all address one table.
        /// </summary>
        private string queryTruncate() {
            string tableInve = FormatTableDatabase.getTableErp("INVEERP");
            string sql = string.Format(@"TRUNCATE TABLE {0}", tableInve);
            return sql;
        }

        /// <summary>
        /// Selects every column so that getProductos can map all the fields it reads. The table
        /// name comes from getTableSae, not getTableErp, so rows are read from a different table
        /// than the one written.
        /// </summary>
        private string querySelect() {
            string tableInve = FormatTableDatabase.getTableSae("INVE");
            string sql = string.Format(@"SELECT * FROM {0}", tableInve);
            return sql;
        }

        /// <summary>
        /// COUNT(*) is aliased as count because isEmpty reads the value by that column name.
        /// </summary>
        private string querySqlCount() {
            string tableInveErp = FormatTableDatabase.getTableErp("INVEERP");
            string sql = string.Format(@"SELECT COUNT(*) AS count FROM {0}", tableInveErp);
            return sql;
        }
        private string queryInsert(RespaldoProducto producto) {
            string sql = "";
            string tableInveErp = FormatTableDatabase.getTableErp("INVEERP");
            // A date equal to DateTime.MinValue becomes the bare word null, which gives SQL NULL.
            // Any other date becomes a quoted day, month, four-digit year and 24-hour time,
            // followed by a fixed .000 fraction, because 0 is not a DateTime format specifier and
            // is copied as written.
            string fchUltCom = producto.FchUltCom.Equals(DateTime.MinValue) ? "null" : string.Format("'{0}'", producto.FchUltCom.ToString("dd/MM/yyyy HH:mm:ss.000"));
            string fchUltVta = producto.FchUltVta.Equals(DateTime.MinValue) ? "null" : string.Format("'{0}'", producto.FchUltVta.ToString("dd/MM/yyyy HH:mm:ss.000"));
            string versionSinc = producto.VersionSinc.Equals(DateTime.MinValue) ? "null" : string.Format("'{0}'", producto.VersionSinc.ToString("dd/MM/yyyy HH:mm:ss.000"));
            string versionSincFechaImg = producto.VersionSincFechaImg.Equals(DateTime.MinValue) ? "null" : string.Format("'{0}'", producto.VersionSincFechaImg.ToString("dd/MM/yyyy HH:mm:ss.000"));
            
            // Column list: a column added or moved here needs its value at the same position below
            // and, if it is text, a parameter in insertar.
            sql +=string.Format(@"INSERT INTO {0}(CVE_ART, DESCR, LIN_PROD, CON_SERIE, UNI_MED, UNI_EMP, CTRL_ALM, TIEM_SURT, STOCK_MIN, STOCK_MAX, TIP_COSTEO, NUM_MON, FCH_ULTCOM, COMP_X_REC, FCH_ULTVTA, PEND_SURT, EXIST, COSTO_PROM, ULT_COSTO, CVE_OBS, TIPO_ELE, UNI_ALT, FAC_CONV, APART, CON_LOTE, CON_PEDIMENTO, PESO, VOLUMEN, CVE_ESQIMPU, CVE_BITA, VTAS_ANL_C, VTAS_ANL_M, COMP_ANL_C, COMP_ANL_M, PREFIJO, TALLA, COLOR, CUENT_CONT, CVE_IMAGEN, BLK_CST_EXT, STATUS, MAN_IEPS, APL_MAN_IMP, CUOTA_IEPS, APL_MAN_IEPS, UUID, VERSION_SINC, VERSION_SINC_FECHA_IMG, CVE_PRODSERV, CVE_UNIDAD, CVE_PROV,CVE_PROVCAT)VALUES(", tableInveErp);
            sql += @"@CVE_ART,@DESCR,@LIN_PROD,@CON_SERIE,@UNI_MED,";
            // Numeric values are formatted with the invariant culture, so the decimal mark is
            // always a period whatever the current culture.
            sql += string.Format(CultureInfo.InvariantCulture, @"{0},@CTRL_ALM,{1},{2},{3},", producto.UniEmp, producto.TiemSurt, producto.StockMin, producto.StockMax);
            // fchUltCom and fchUltVta are already finished strings, either null or a quoted date,
            // so they are inserted exactly as prepared.
            sql += string.Format(CultureInfo.InvariantCulture, @"@TIP_COSTEO,{0},{1},{2},{3},",producto.NumMon,fchUltCom,producto.ComXRec,fchUltVta);
            sql += string.Format(CultureInfo.InvariantCulture, @"{0},{1},{2},{3},{4},",producto.PendSurtir,producto.Exist,producto.CostoProm,producto.UltCosto,producto.CveObs);
            sql += string.Format(CultureInfo.InvariantCulture, @"@TIPO_ELE,@UNI_ALT,{0},{1},@CON_LOTE,",producto.FacConv,producto.Apart);
            sql += string.Format(CultureInfo.InvariantCulture, @"@CON_PEDIMENTO,{0},{1},{2},{3},",producto.Peso,producto.Volumen,producto.CveEsqImpu,producto.CveBita);
            sql += string.Format(CultureInfo.InvariantCulture, @"{0},{1},{2},{3},@PREFIJO,",producto.VtasAnlC,producto.VtasAnlM,producto.CompAnlC,producto.CompAnlM);
            sql += @"@TALLA,@COLOR,@CUENT_CONT,@CVE_IMAGEN,@BLK_CST_EXT,";
            sql += string.Format(CultureInfo.InvariantCulture, @"@STATUS,@MAN_IEPS,{0},{1},@APL_MAN_IEPS,", producto.AplManImp, producto.CuotaIeps);
            // This piece inserts only the two prepared date strings, so unlike its neighbours it
            // needs no culture argument.
            sql += string.Format(@"@UUID,{0},{1},@CVE_PRODSERV,@CVE_UNIDAD,", versionSinc, versionSincFechaImg);
            // These last two placeholders bring the value count to 52, one for each listed column.
            sql += @"@CVE_PROV,@CVE_PROVCAT";
            sql += ");";
            return sql;
        }
    }
}
