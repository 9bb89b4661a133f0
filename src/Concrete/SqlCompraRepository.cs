/*
 * Lists purchase documents from the COMPC table whose FECHA_DOC falls in a date range. getCompras
 * binds the two bounds as short date strings, runs the query from queryFilter on a new
 * SqlConnectionDB, and copies each column into a Compra. The MyHelpers parse function is chosen
 * per field: strings for codes and flags, dates for the FECHA columns, floats for amounts,
 * exchange rate and percentages, and ints for counts, numbers and keys such as FOLIO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using Model.Helpers;

namespace Model.Concrete {
    public class SqlCompraRepository : ICompraRepository {
        /// <summary>
        /// Both bounds are inclusive. The list is empty when no row matches, and no ORDER BY is
        /// applied, so rows come back in whatever order the server returns.
        /// </summary>
        public IEnumerable<Compra> getCompras(DateTime from, DateTime to) {
            String query = queryFilter();
            var parameters = new List<IDataParameter>();
            // ToShortDateString formats with the current culture and keeps only the date part, so
            // the time of day in from and to plays no part in the filter.
            parameters.Add(new SqlParameter("@FROM", from.ToShortDateString()));
            parameters.Add(new SqlParameter("@TO", to.ToShortDateString()));

            List<Compra> compras = new List<Compra>();

            // Each call opens its own SqlConnectionDB; the class holds no connection and has no
            // constructor that takes one.
            SqlConnectionDB sql = new SqlConnectionDB();
            sql.query(query, (dataReader) => {
                var compra = new Compra();
                compra.TIP_DOC = MyHelpers.parseToString(dataReader, "TIP_DOC");
                compra.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                compra.CVE_CLPV = MyHelpers.parseToString(dataReader, "CVE_CLPV");
                compra.STATUS = MyHelpers.parseToString(dataReader, "STATUS");
                compra.SU_REFER = MyHelpers.parseToString(dataReader, "SU_REFER");
                compra.FECHA_DOC = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
                compra.FECHA_REC = MyHelpers.parseToDate(dataReader, "FECHA_REC");
                compra.FECHA_PAG = MyHelpers.parseToDate(dataReader, "FECHA_PAG");
                compra.FECHA_CANCELA = MyHelpers.parseToDate(dataReader, "FECHA_CANCELA");
                compra.CAN_TOT = MyHelpers.parseToFloat(dataReader, "CAN_TOT");
                compra.IMP_TOT1 = MyHelpers.parseToFloat(dataReader, "IMP_TOT1");
                compra.IMP_TOT2 = MyHelpers.parseToFloat(dataReader, "IMP_TOT2");
                compra.IMP_TOT3 = MyHelpers.parseToFloat(dataReader, "IMP_TOT3");
                compra.IMP_TOT4 = MyHelpers.parseToFloat(dataReader, "IMP_TOT4");
                compra.DES_TOT = MyHelpers.parseToFloat(dataReader, "DES_TOT");
                compra.DES_FIN = MyHelpers.parseToFloat(dataReader, "DES_FIN");
                compra.TOT_IND = MyHelpers.parseToFloat(dataReader, "TOT_IND");
                compra.OBS_COND = MyHelpers.parseToString(dataReader, "OBS_COND");
                // CVE_OBS, NUM_ALMA, NUM_MONED, NUM_PAGOS, FOLIO and CTLPOL are read as ints,
                // while TIPCAMB and the two percentage fields go through parseToFloat.
                compra.CVE_OBS = MyHelpers.parseToInt(dataReader, "CVE_OBS");
                compra.NUM_ALMA = MyHelpers.parseToInt(dataReader, "NUM_ALMA");
                compra.ACT_CXP = MyHelpers.parseToString(dataReader, "ACT_CXP");
                compra.ACT_COI = MyHelpers.parseToString(dataReader, "ACT_COI");
                compra.ENLAZADO = MyHelpers.parseToString(dataReader, "ENLAZADO");
                compra.TIP_DOC_E = MyHelpers.parseToString(dataReader, "TIP_DOC_E");
                compra.NUM_MONED = MyHelpers.parseToInt(dataReader, "NUM_MONED");
                compra.TIPCAMB = MyHelpers.parseToFloat(dataReader, "TIPCAMB");
                compra.NUM_PAGOS = MyHelpers.parseToInt(dataReader, "NUM_PAGOS");
                compra.FECHAELAB = MyHelpers.parseToDate(dataReader, "FECHAELAB");
                compra.SERIE = MyHelpers.parseToString(dataReader, "SERIE");
                compra.FOLIO = MyHelpers.parseToInt(dataReader, "FOLIO");
                compra.CTLPOL = MyHelpers.parseToInt(dataReader, "CTLPOL");
                compra.ESCFD = MyHelpers.parseToString(dataReader, "ESCFD");
                compra.CONTADO = MyHelpers.parseToString(dataReader, "CONTADO");
                compra.BLOQ = MyHelpers.parseToString(dataReader, "BLOQ");
                compra.DES_FIN_PORC = MyHelpers.parseToFloat(dataReader, "DES_FIN_PORC");
                compra.DES_TOT_PORC = MyHelpers.parseToFloat(dataReader, "DES_TOT_PORC");
                compra.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE");
                compra.TIP_DOC_ANT = MyHelpers.parseToString(dataReader, "TIP_DOC_ANT");
                compra.DOC_ANT = MyHelpers.parseToString(dataReader, "DOC_ANT");
                compra.TIP_DOC_SIG = MyHelpers.parseToString(dataReader, "TIP_DOC_SIG");
                compra.DOC_SIG = MyHelpers.parseToString(dataReader, "DOC_SIG");
                compra.FORMAENVIO = MyHelpers.parseToString(dataReader, "FORMAENVIO");
                compras.Add(compra);
            }, parameters);
            return compras;
        }

        private String queryFilter() {
            var tableName = FormatTableDatabase.getTableSae("COMPC");
            // SELECT * returns every column, so each name read in getCompras must stay present in
            // COMPC. The table name from getTableSae is placed into the SQL text, while the two
            // bounds remain parameters.
            var query = $"SELECT * FROM {tableName} WHERE FECHA_DOC >= @FROM AND FECHA_DOC <= @TO";
            return query;
        }
    }
}
