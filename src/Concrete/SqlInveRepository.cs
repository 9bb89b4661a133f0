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
    /// Reads the SAE INVE rows and writes back stock, costs, dates, quantity on order and yearly
    /// sales of one article (WHERE CVE_ART).
    /// </summary>
    public class SqlInveRepository : IInveRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlInveRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        public IEnumerable<Inve> getAll()
        {
            List<Inve> list = new List<Inve>();
            string query = querySelect("");
            connectionSql.query(query, (dataReader) =>
            {
                list.Add(readInve(dataReader));
            });
            return list;
        }

        /// <summary>
        /// Null when the article has no INVE row.
        /// </summary>
        public Inve getBy(string cveArt)
        {
            Inve inve = null;
            string query = querySelect(" WHERE CVE_ART=@CVE_ART");
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_ART", cveArt));
            connectionSql.query(query, (dataReader) =>
            {
                inve = readInve(dataReader);
            }, parameters);
            return inve;
        }

        /// <summary>
        /// Current stock, costs and dates of the article; null when it has no INVE row.
        /// </summary>
        public Inve existenciaBy(string clave)
        {
            return getBy(clave);
        }

        /// <summary>
        /// Writes EXIST only.
        /// </summary>
        public bool updateExistencia(Inve inve)
        {
            return update(inve.CVE_ART, null, null, new SqlParameter("@EXIST", inve.EXIST));
        }

        /// <summary>
        /// Incoming transfer: EXIST, COSTO_PROM, ULT_COSTO and FCH_ULTCOM (the date only when given).
        /// </summary>
        public bool updateExistenciaTraspaso(Inve inve)
        {
            return updateExistenciaCompra(inve);
        }

        /// <summary>
        /// Purchase, purchase return and their cancellations: EXIST, COSTO_PROM, ULT_COSTO and
        /// FCH_ULTCOM (the date only when given, so a return keeps the last purchase date).
        /// </summary>
        public bool updateExistenciaCompra(Inve inve)
        {
            return update(inve.CVE_ART, "FCH_ULTCOM", inve.FCH_ULTCOM,
                new SqlParameter("@EXIST", inve.EXIST),
                new SqlParameter("@COSTO_PROM", inve.COSTO_PROM),
                new SqlParameter("@ULT_COSTO", inve.ULT_COSTO));
        }

        /// <summary>
        /// Delivery note: EXIST and FCH_ULTVTA (the date only when given).
        /// </summary>
        public bool updateExistenciaRemision(Inve inve)
        {
            return updateExistenciaFactura(inve);
        }

        /// <summary>
        /// Invoice and invoice return: EXIST and FCH_ULTVTA (the date only when given).
        /// </summary>
        public bool updateExistenciaFactura(Inve inve)
        {
            return update(inve.CVE_ART, "FCH_ULTVTA", inve.FCH_ULTVTA, new SqlParameter("@EXIST", inve.EXIST));
        }

        public bool updateComp_X_Rec(Inve inve)
        {
            return update(inve.CVE_ART, null, null, new SqlParameter("@COMP_X_REC", inve.COMP_X_REC));
        }

        public bool updateVTAS_ANL(Inve inve)
        {
            return update(inve.CVE_ART, null, null,
                new SqlParameter("@VTAS_ANL_C", inve.VTAS_ANL_C),
                new SqlParameter("@VTAS_ANL_M", inve.VTAS_ANL_M));
        }

        /// <summary>
        /// Sets each given column (parameter name without '@') on the article's row. The date travels
        /// as text; when it is empty or does not parse its column is left as it is. False when no row
        /// was updated (unknown article) or the statement fails.
        /// </summary>
        private bool update(string cveArt, string columnaFecha, string fecha, params SqlParameter[] valores)
        {
            bool result = false;
            try
            {
                List<IDataParameter> parameters = new List<IDataParameter>();
                List<string> set = new List<string>();
                foreach (SqlParameter valor in valores)
                {
                    set.Add(string.Format("{0}={1}", valor.ParameterName.Substring(1), valor.ParameterName));
                    parameters.Add(valor);
                }
                DateTime fechaValor;
                if (columnaFecha != null && DateTime.TryParse(fecha, out fechaValor))
                {
                    set.Add(string.Format("{0}=@{0}", columnaFecha));
                    parameters.Add(new SqlParameter("@" + columnaFecha, fechaValor));
                }
                parameters.Add(new SqlParameter("@CVE_ART", cveArt));
                string table = FormatTableDatabase.getTableSae("INVE");
                string query = string.Format("UPDATE {0} SET {1} WHERE CVE_ART=@CVE_ART", table, string.Join(",", set));
                int affected = connectionSql.nonQuery(query, parameters);
                result = affected >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            return result;
        }

        private string querySelect(string where)
        {
            string table = FormatTableDatabase.getTableSae("INVE");
            string query = "SELECT CVE_ART,TIPO_ELE,UNI_MED,EXIST,COSTO_PROM,ULT_COSTO,COMP_X_REC,VTAS_ANL_C,VTAS_ANL_M,";
            query += "FCH_ULTCOM,FCH_ULTVTA,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS ";
            query += string.Format("FROM {0}{1}", table, where);
            return query;
        }

        private Inve readInve(IDataReader dataReader)
        {
            Inve inve = new Inve();
            inve.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
            inve.TIPO_ELE = MyHelpers.parseToString(dataReader, "TIPO_ELE");
            inve.UNI_MED = MyHelpers.parseToString(dataReader, "UNI_MED");
            inve.EXIST = MyHelpers.parseToFloat(dataReader, "EXIST");
            inve.COSTO_PROM = MyHelpers.parseToFloat(dataReader, "COSTO_PROM");
            inve.ULT_COSTO = MyHelpers.parseToFloat(dataReader, "ULT_COSTO");
            inve.COMP_X_REC = MyHelpers.parseToFloat(dataReader, "COMP_X_REC");
            inve.VTAS_ANL_C = MyHelpers.parseToFloat(dataReader, "VTAS_ANL_C");
            inve.VTAS_ANL_M = MyHelpers.parseToFloat(dataReader, "VTAS_ANL_M");
            inve.FCH_ULTCOM = MyHelpers.parseToString(dataReader, "FCH_ULTCOM");
            inve.FCH_ULTVTA = MyHelpers.parseToString(dataReader, "FCH_ULTVTA");
            inve.MAN_IEPS = MyHelpers.parseToString(dataReader, "MAN_IEPS");
            inve.APL_MAN_IMP = MyHelpers.parseToString(dataReader, "APL_MAN_IMP");
            inve.CUOTA_IEPS = MyHelpers.parseToString(dataReader, "CUOTA_IEPS");
            inve.APL_MAN_IEPS = MyHelpers.parseToString(dataReader, "APL_MAN_IEPS");
            return inve;
        }
    }
}
