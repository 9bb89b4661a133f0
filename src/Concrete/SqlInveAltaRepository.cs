/*
 * Inserts one new article registration row into the ERP table that FormatTableDatabase resolves
 * for "inve_altas". save copies the InveAlta entity's properties into named SqlParameters, sets
 * several columns to constant values, and passes them with the statement built by queryInsert to
 * the connection's nonQuery. The registration date is not taken from the entity; the database
 * server fills it in through GETDATE(). Each call builds a fresh query and parameter list, so
 * nothing carries over between saves except the connection object.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Model.Concrete
{
    /// <summary>
    /// Implements IInveAltaRepository on top of the ISqlConnectionDB abstraction, so a caller can
    /// hand in its own connection object.
    /// </summary>
    public class SqlInveAltaRepository : IInveAltaRepository
    {
        /// <summary>
        /// Assigned once in the constructor and never null afterwards; every save goes through it.
        /// </summary>
        private ISqlConnectionDB connectionSql;
        /// <summary>
        /// Omitting the argument or passing null falls back to a new SqlConnectionDB, so the
        /// parameterless form uses whatever connection that class sets up.
        /// </summary>
        public SqlInveAltaRepository(ISqlConnectionDB connectionSql = null )
        {
            if (connectionSql == null) {connectionSql = new SqlConnectionDB();}
            this.connectionSql = connectionSql;
            
        }
        /// <summary>
        /// Returns true when nonQuery reports at least one affected row and false for zero. Nothing
        /// here catches exceptions, so errors from the connection reach the caller unchanged.
        /// </summary>
        public bool save(InveAlta inveAlta)
        {
            bool validation = false;
            string query = queryInsert();
            int affectedRow = 0;
            // Each name must match a placeholder in the VALUES list of queryInsert. Adding a
            // column means changing the column list, the VALUES list and this list together.
            List<System.Data.IDataParameter> parameters = new List<System.Data.IDataParameter>();
            parameters.Add(new SqlParameter("@CLV_ALTA",inveAlta.CLV_ALTA));
            parameters.Add(new SqlParameter("@loginname",inveAlta.loginname));
            parameters.Add(new SqlParameter("@CLV_ART",inveAlta.CLV_ART));
            // STATUS and NUM_SERIE are always written as the constants "A" and "N", whatever the
            // entity holds.
            parameters.Add(new SqlParameter("@STATUS","A"));
            parameters.Add(new SqlParameter("@DESCR",inveAlta.DESCR));
            parameters.Add(new SqlParameter("@NUM_SERIE","N"));
            parameters.Add(new SqlParameter("@UNI_MED",inveAlta.UNI_MED));
            parameters.Add(new SqlParameter("@UNI_EMP",inveAlta.UNI_EMP));
            parameters.Add(new SqlParameter("@LIN_PROD",inveAlta.LIN_PROD));
            parameters.Add(new SqlParameter("@CTRL_ALM",inveAlta.CTRL_ALM));
            parameters.Add(new SqlParameter("@IMPUESTO1",inveAlta.IMPUESTO1));
            parameters.Add(new SqlParameter("@IMPUESTO2",inveAlta.IMPUESTO2));
            parameters.Add(new SqlParameter("@PROVEEDOR1",inveAlta.PROVEEDOR1));
            parameters.Add(new SqlParameter("@PROVEEDOR2",inveAlta.PROVEEDOR2));
            parameters.Add(new SqlParameter("@TIEM_SURT",inveAlta.TIEM_SURT));
            parameters.Add(new SqlParameter("@STOCK_MIN",inveAlta.STOCK_MIN));
            parameters.Add(new SqlParameter("@STOCK_MAX",inveAlta.STOCK_MAX));
            parameters.Add(new SqlParameter("@TIP_COSTEO",inveAlta.TIP_COSTEO));
            // The object cast selects the SqlParameter(name, value) constructor. An uncast literal
            // 0 would bind to the SqlDbType overload instead and leave the parameter without a
            // value. TIPO_CAMB is always stored as 1.
            parameters.Add(new SqlParameter("@TIPO_CAMB",(object)1));
            parameters.Add(new SqlParameter("@PRECIO1",inveAlta.PRECIO1));
            parameters.Add(new SqlParameter("@PRECIO2",inveAlta.PRECIO2));
            parameters.Add(new SqlParameter("@PRECIO3",inveAlta.PRECIO3));
            parameters.Add(new SqlParameter("@PRECIO4",inveAlta.PRECIO4));
            parameters.Add(new SqlParameter("@PRECIO5",inveAlta.PRECIO5));
            parameters.Add(new SqlParameter("@FCH_ULTCOM",inveAlta.FCH_ULTCOM));
            parameters.Add(new SqlParameter("@COMP_X_REC",inveAlta.COMP_X_REC));
            parameters.Add(new SqlParameter("@FCH_ULTVTA",inveAlta.FCH_ULTVTA));
            parameters.Add(new SqlParameter("@PEND_SURT",inveAlta.PEND_SURT));
            parameters.Add(new SqlParameter("@EXIST",inveAlta.EXIST));
            parameters.Add(new SqlParameter("@COSTO_PROM",inveAlta.COSTO_PROM));
            parameters.Add(new SqlParameter("@ULT_COSTO",inveAlta.ULT_COSTO));
            parameters.Add(new SqlParameter("@VTAS_ANL_C",inveAlta.VTAS_ANL_C));
            parameters.Add(new SqlParameter("@VTAS_ANL_M", inveAlta.VTAS_ANL_M));
            parameters.Add(new SqlParameter("@OBS_INV", inveAlta.OBS_INV));
            parameters.Add(new SqlParameter("@TIPO_ELE", inveAlta.TIPO_ELE));
            parameters.Add(new SqlParameter("@UNI_ALT", inveAlta.UNI_ALT));
            // FAC_CONV, EXISCONG, BLOTE, BPEDIMENTO and NUM_MON below are also fixed, at 1, -1,
            // 78, 78 and 1, and are never read from inveAlta.
            parameters.Add(new SqlParameter("@FAC_CONV", (object)1));
            parameters.Add(new SqlParameter("@APART", inveAlta.APART));
            parameters.Add(new SqlParameter("@EXISCONG", (object)(-1)));
            parameters.Add(new SqlParameter("@BLOTE", (object)78));
            parameters.Add(new SqlParameter("@BPEDIMENTO", (object)78));
            parameters.Add(new SqlParameter("@BSECAPTIF", inveAlta.BSECAPTIF));
            parameters.Add(new SqlParameter("@NUM_MON", (object)1));
            parameters.Add(new SqlParameter("@DB8INVFIS", inveAlta.DB8INVFIS));
            parameters.Add(new SqlParameter("@PESO", inveAlta.PESO));
            parameters.Add(new SqlParameter("@VOLUMEN", inveAlta.VOLUMEN));
            parameters.Add(new SqlParameter("@CAMPOSTRU1", inveAlta.CAMPOSTRU1));
            parameters.Add(new SqlParameter("@CAMPOSTRU2", inveAlta.CAMPOSTRU2));
            parameters.Add(new SqlParameter("@CAMPOSTRU3", inveAlta.CAMPOSTRU3));
            parameters.Add(new SqlParameter("@CAMPOINTU", inveAlta.CAMPOINTU));
            parameters.Add(new SqlParameter("@CAMPODBL4", inveAlta.CAMPODBL4));
            parameters.Add(new SqlParameter("@CAMPODBL8", inveAlta.CAMPODBL8));
            parameters.Add(new SqlParameter("@COMPSANLC", inveAlta.COMPSANLC));
            parameters.Add(new SqlParameter("@COMPSANLM", inveAlta.COMPSANLM));
            parameters.Add(new SqlParameter("@CVEESQIMP",inveAlta.CVEESQIMP));
            parameters.Add(new SqlParameter("@X_OBSER",inveAlta.X_OBSER));
            // insertado is forced to 1 on every insert.
            parameters.Add(new SqlParameter("@insertado",(object)1));
            parameters.Add(new SqlParameter("@comprador",inveAlta.comprador));
            parameters.Add(new SqlParameter("@jefeDepartamento",inveAlta.jefeDepartamento));
            parameters.Add(new SqlParameter("@CVE_PRODSERV",inveAlta.CVE_PRODSERV));
            // The SQL text and the values travel separately, so no entity value is ever spliced
            // into the statement.
            affectedRow = connectionSql.nonQuery(query,parameters);
            validation = affectedRow >= 1;
            return validation;
        }

        /// <summary>
        /// Concatenates two halves: the column list with the table name formatted in, then the
        /// VALUES list, whose entries pair with those columns by position.
        /// </summary>
        private String queryInsert()
        {
            string query = "";
            string table = "";
            table = FormatTableDatabase.getTableErp("inve_altas");
            query += String.Format("INSERT INTO {0}(CLV_ALTA,FEC_ALTA,loginname,CLV_ART,STATUS,DESCR,NUM_SERIE,UNI_MED,UNI_EMP,LIN_PROD,CTRL_ALM,IMPUESTO1,IMPUESTO2,PROVEEDOR1,PROVEEDOR2,TIEM_SURT,STOCK_MIN,STOCK_MAX,TIP_COSTEO,TIPO_CAMB,PRECIO1,PRECIO2,PRECIO3,PRECIO4,PRECIO5,FCH_ULTCOM,COMP_X_REC,FCH_ULTVTA,PEND_SURT,EXIST,COSTO_PROM,ULT_COSTO,VTAS_ANL_C,VTAS_ANL_M,OBS_INV,TIPO_ELE,UNI_ALT,FAC_CONV,APART,EXISCONG,BLOTE,BPEDIMENTO,BSECAPTIF,NUM_MON,DB8INVFIS,PESO,VOLUMEN,CAMPOSTRU1,CAMPOSTRU2,CAMPOSTRU3,CAMPOINTU,CAMPODBL4,CAMPODBL8,COMPSANLC,COMPSANLM,CVEESQIMP,X_OBSER,insertado,comprador,jefeDepartamento,CVE_PRODSERV)",table);
            // GETDATE() sits second to line up with FEC_ALTA, so the stored registration date is
            // the database server's clock at insert time.
            query += "VALUES(@CLV_ALTA,GETDATE(),@loginname,@CLV_ART,@STATUS,@DESCR,@NUM_SERIE,@UNI_MED,@UNI_EMP,@LIN_PROD,@CTRL_ALM,@IMPUESTO1,@IMPUESTO2,@PROVEEDOR1,@PROVEEDOR2,@TIEM_SURT,@STOCK_MIN,@STOCK_MAX,@TIP_COSTEO,@TIPO_CAMB,@PRECIO1,@PRECIO2,@PRECIO3,@PRECIO4,@PRECIO5,@FCH_ULTCOM,@COMP_X_REC,@FCH_ULTVTA,@PEND_SURT,@EXIST,@COSTO_PROM,@ULT_COSTO,@VTAS_ANL_C,@VTAS_ANL_M,@OBS_INV,@TIPO_ELE,@UNI_ALT,@FAC_CONV,@APART,@EXISCONG,@BLOTE,@BPEDIMENTO,@BSECAPTIF,@NUM_MON,@DB8INVFIS,@PESO,@VOLUMEN,@CAMPOSTRU1,@CAMPOSTRU2,@CAMPOSTRU3,@CAMPOINTU,@CAMPODBL4,@CAMPODBL8,@COMPSANLC,@COMPSANLM,@CVEESQIMP,@X_OBSER,@insertado,@comprador,@jefeDepartamento,@CVE_PRODSERV)";
            return query;
        }

    }
}
