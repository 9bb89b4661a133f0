/*
 * Inserts one product line into the PAR_FACTR table, whose name comes from
 * FormatTableDatabase.getTableSae. Save resolves the table name, and querySave asks
 * createSqlInsert to fill a parameter list and return the INSERT text. The injected connection
 * then runs it with nonQuery, and Save catches any failure and reports it as false. Most values
 * are bound as text produced by toSqlText, while the remaining columns get fixed literals written
 * into the SQL.
 */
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
    public class SqlProductoRemisionRepository : IProductoRemisionRepository
    {
        /// <summary>
        /// Set once in the constructor and used by querySave for the insert. When the caller passes
        /// null, a new SqlConnectionDB is used instead.
        /// </summary>
        ISqlConnectionDB connectionSql;

        public SqlProductoRemisionRepository(ISqlConnectionDB connectionSql=null)
        {
            if (connectionSql == null)
                connectionSql = new SqlConnectionDB();

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns true when at least one row was inserted. Any exception, including one thrown
        /// while formatting the key or building parameters, is written to the console and yields
        /// false.
        /// </summary>
        public bool Save(ProductoRemision producto)
        {
            bool isSave = false;
  
                try
                {
                    string tableParFactR = FormatTableDatabase.getTableSae("PAR_FACTR");
                    int affectedRow = 0;

                    affectedRow += querySave(producto, tableParFactR);

                    isSave = affectedRow >= 1;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error al guardar producto. Descripcion: {0}", ex);
            }
         
            return isSave;
        }

        private int querySave(ProductoRemision producto, string tableParFactR)
        {
            List<IDataParameter> sqlParameters = new List<IDataParameter>();
            // createSqlInsert fills sqlParameters as a side effect, so it has to run before
            // nonQuery reads the list.
            string sql = createSqlInsert(producto, tableParFactR, sqlParameters);

            int affectedRows = connectionSql.nonQuery(sql, sqlParameters);
            
            return affectedRows;
        }

        private string createSqlInsert(ProductoRemision producto,string tableParFactR, List<IDataParameter> sqlParameters)
        {
            
            // The document key is passed through MyHelpers.setFormatClaveSae with a width of 20
            // before binding. The other values skip that step.
            string cveDoc = MyHelpers.setFormatClaveSae(producto.CveDoc.ToString(),20);

            sqlParameters.Add(new SqlParameter("@CVE_DOC", cveDoc));
            // Each value goes through toSqlText, so every parameter except @CVE_DOC is sent as
            // text. SQL Server converts that text to the column's type during the insert.
            sqlParameters.Add(new SqlParameter("@NUM_PAR", toSqlText(producto.NumPartida)));
            sqlParameters.Add(new SqlParameter("@CVE_ART", toSqlText(producto.CveArt)));
            sqlParameters.Add(new SqlParameter("@CANT", toSqlText(producto.Cant)));
            // PXS is bound to the same quantity as CANT.
            sqlParameters.Add(new SqlParameter("@PXS", toSqlText(producto.Cant)));
            sqlParameters.Add(new SqlParameter("@PREC", toSqlText(producto.Precio)));
            sqlParameters.Add(new SqlParameter("@COST", toSqlText(producto.Costo)));
            sqlParameters.Add(new SqlParameter("@IMPU1", toSqlText(producto.Impu1)));
            sqlParameters.Add(new SqlParameter("@IMPU4", toSqlText(producto.Impu4)));
            sqlParameters.Add(new SqlParameter("@TOTIMP1", toSqlText(producto.TotImpu1)));
            sqlParameters.Add(new SqlParameter("@TOTIMP4", toSqlText(producto.TotImpu4)));
            sqlParameters.Add(new SqlParameter("@DESC1", toSqlText(producto.Descuento)));
            sqlParameters.Add(new SqlParameter("@COMI", toSqlText(producto.Comision)));
            sqlParameters.Add(new SqlParameter("@NUM_ALM", toSqlText(producto.Almacen)));
            sqlParameters.Add(new SqlParameter("@UNI_VENTA", toSqlText(producto.UnidadMedida)));
            // TIPO_PROD takes the TipoEle value, while the TIPO_ELEM column gets the literal 'N'
            // in the VALUES list.
            sqlParameters.Add(new SqlParameter("@TIPO_PROD", toSqlText(producto.TipoEle)));
            sqlParameters.Add(new SqlParameter("@CVE_OBS", toSqlText(producto.CveObs)));
            // NUM_MOV is taken from UltM1.
            sqlParameters.Add(new SqlParameter("@NUM_MOV", toSqlText(producto.UltM1)));
            sqlParameters.Add(new SqlParameter("@TOT_PARTIDA", toSqlText(producto.TotPartida)));
            sqlParameters.Add(new SqlParameter("@MAN_IEPS", toSqlText(producto.MAN_IEPS)));
            sqlParameters.Add(new SqlParameter("@APL_MAN_IMP", toSqlText(producto.APL_MAN_IMP)));
            sqlParameters.Add(new SqlParameter("@CUOTA_IEPS", toSqlText(producto.CUOTA_IEPS)));
            sqlParameters.Add(new SqlParameter("@APL_MAN_IEPS", toSqlText(producto.APL_MAN_IEPS)));
            sqlParameters.Add(new SqlParameter("@CVE_ESQ", toSqlText(producto.Esq)));

            string sql = "";
            // Columns without a parameter get literals. IMPU2, IMPU3, the four IMPnAPLA columns,
            // TOTIMP2, TOTIMP3, DESC2, DESC3, APAR, REG_SERIE and E_LTPD get '0'. ACT_INV and
            // IMPRIMIR get 'S', POLIT_APLI gets an empty literal, TIP_CAM gets '1' and TIPO_ELEM
            // gets 'N'. The column list and the VALUES list must stay aligned position by
            // position.
            sql += $"INSERT INTO {tableParFactR}(CVE_DOC,NUM_PAR,CVE_ART,CANT,PXS,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,";
            sql += "TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESC1,DESC2,DESC3,COMI,APAR,ACT_INV,NUM_ALM,POLIT_APLI,TIP_CAM,UNI_VENTA,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,TIPO_ELEM,NUM_MOV,TOT_PARTIDA,IMPRIMIR,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,CVE_ESQ )";
            sql += "VALUES(@CVE_DOC, @NUM_PAR, @CVE_ART, @CANT, @PXS, @PREC, @COST, @IMPU1, '0', '0', @IMPU4, '0', '0', '0', '0',";
            sql += "@TOTIMP1, '0', '0',@TOTIMP4, @DESC1, '0', '0', @COMI, '0', 'S', @NUM_ALM, '', '1', @UNI_VENTA, @TIPO_PROD, @CVE_OBS, '0', '0', 'N', @NUM_MOV, @TOT_PARTIDA, 'S', @MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS, @CVE_ESQ)";


            return sql;

        }

        /// <summary>
        /// Convert.ToString turns null into an empty string rather than DBNull. It formats numbers
        /// with the current culture, so the decimal separator in the text sent to SQL Server
        /// follows that culture.
        /// </summary>
        private static string toSqlText(object value)
        {
            return Convert.ToString(value);
        }

    }
}
