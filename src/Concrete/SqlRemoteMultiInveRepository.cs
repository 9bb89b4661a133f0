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
    /// SqlMultiInveRepository on the linked (main-office) ERP: same per-warehouse stock tables and
    /// statements, names from FormatTableDatabase.getLinkedTableErp.
    /// </summary>
    public class SqlRemoteMultiInveRepository : IMultiInveRepository
    {
        private ISqlConnectionDB connectionSql;

        public SqlRemoteMultiInveRepository(ISqlConnectionDB connectionSql = null)
        {
            this.connectionSql = connectionSql ?? new SqlConnectionDB();
        }

        /// <summary>
        /// Inserts the product in the warehouse's stock table with the starting values the local
        /// repository uses. Errors are written to the console and reported as false.
        /// </summary>
        public bool save(Producto producto, int claveAlmacen)
        {
            bool operation = false;
            try
            {
                string query = "";
                query += string.Format("INSERT INTO {0}", getTable(claveAlmacen));
                query += "(CVE_ART, DESCR, LIN_PROD, CON_SERIE, UNI_MED, UNI_EMP, CTRL_ALM, TIEM_SURT, STOCK_MIN, STOCK_MAX, TIP_COSTEO, NUM_MON, FCH_ULTCOM, COMP_X_REC, FCH_ULTVTA, PEND_SURT, EXIST, COSTO_PROM, ULT_COSTO, CVE_OBS, TIPO_ELE, UNI_ALT, FAC_CONV, APART, CON_LOTE, CON_PEDIMENTO, PESO, VOLUMEN, CVE_ESQIMPU, CVE_BITA, VTAS_ANL_C, VTAS_ANL_M, COMP_ANL_C, COMP_ANL_M, PREFIJO, TALLA, COLOR, CUENT_CONT, CVE_IMAGEN, BLK_CST_EXT, STATUS,CVE_PRODSERV,Comprador,JefeDepartamento,MargenTeorico,UnidadEstandar,Descuento1,Descuento2,Descuento3,Descuento4,Descuento5,Descuento6,FechaAlta,CVE_PROV,CVE_PROVCAT,clasificacion_contable)";
                query += "VALUES(@ART,@DESC,@LIN,'N',@ENTRADA,@UNIDADDEEMPAQUE,@CTR_ALM,@TIEM_SURT,@STOCK_MIN,@STOCK_MAX,@COSTEO,1,NULL,0,NULL,0,0,0,0,0,@TIPOELEMEMTON,@UNIALTA,@FACTORENTREUNIDADES,0,'N','N',@PESO,@VOLUMEN,@IMPUESTO,NULL,0,0,0,0,NULL,NULL,NULL,NULL,'','N','A',@CVE_PRODSERV,@Comprador,@JefeDepartamento,@MargenTeorico,@UnidadEstandar,@Descuento1,@Descuento2,@Descuento3,@Descuento4,@Descuento5,@Descuento6,GETDATE(),@CVE_PROV,@CVE_PROVCAT,@clasificacion_contable)";

                List<IDataParameter> parameters = new List<IDataParameter>();
                string tipoP = ((char)producto.DatosGenerales.Tipo).ToString();
                parameters.Add(new SqlParameter("@ART", producto.DatosGenerales.Clave));
                parameters.Add(new SqlParameter("@DESC", producto.DatosGenerales.Descripcion));
                parameters.Add(new SqlParameter("@LIN", producto.DatosGenerales.Linea));
                parameters.Add(new SqlParameter("@ENTRADA", producto.DatosGenerales.UnidadEntrada));
                parameters.Add(new SqlParameter("@UNIDADDEEMPAQUE", producto.DatosGenerales.UnidadDeEmpaque));
                parameters.Add(new SqlParameter("@CTR_ALM", producto.DatosGenerales.ControlAlmacen));
                parameters.Add(new SqlParameter("@STOCK_MIN", producto.PreciosYControl.StockMinimo));
                parameters.Add(new SqlParameter("@STOCK_MAX", producto.PreciosYControl.StockMaximo));
                parameters.Add(new SqlParameter("@TIEM_SURT", producto.DatosGenerales.TiempoSurtido));
                parameters.Add(new SqlParameter("@COSTEO", producto.PreciosYControl.Costeo));
                parameters.Add(new SqlParameter("@UNIALTA", producto.DatosGenerales.UnidadSalida));
                parameters.Add(new SqlParameter("@FACTORENTREUNIDADES", producto.DatosGenerales.FactorEntreUnidades));
                parameters.Add(new SqlParameter("@IMPUESTO", producto.PreciosYControl.Esquema));
                parameters.Add(new SqlParameter("@PESO", producto.DatosGenerales.Peso));
                parameters.Add(new SqlParameter("@VOLUMEN", producto.DatosGenerales.Volumen));
                parameters.Add(new SqlParameter("@TIPOELEMEMTON", tipoP));
                parameters.Add(new SqlParameter("@CVE_PRODSERV", producto.DatosGenerales.CodigoProdServ));
                parameters.Add(new SqlParameter("@Comprador", producto.DatosAdicionales.Comprador));
                parameters.Add(new SqlParameter("@JefeDepartamento", producto.DatosAdicionales.JefeDepartamento));
                parameters.Add(new SqlParameter("@MargenTeorico", producto.DatosAdicionales.MargenTeorico));
                parameters.Add(new SqlParameter("@UnidadEstandar", producto.DatosAdicionales.UnidadEstandar));
                parameters.Add(new SqlParameter("@Descuento1", producto.DatosAdicionales.Descuento1));
                parameters.Add(new SqlParameter("@Descuento2", producto.DatosAdicionales.Descuento2));
                parameters.Add(new SqlParameter("@Descuento3", producto.DatosAdicionales.Descuento3));
                parameters.Add(new SqlParameter("@Descuento4", producto.DatosAdicionales.Descuento4));
                parameters.Add(new SqlParameter("@Descuento5", producto.DatosAdicionales.Descuento5));
                parameters.Add(new SqlParameter("@Descuento6", producto.DatosAdicionales.Descuento6));
                parameters.Add(new SqlParameter("@CVE_PROV", producto.PreciosYControl.Proveedor1));
                parameters.Add(new SqlParameter("@CVE_PROVCAT", producto.PreciosYControl.Categoria));
                parameters.Add(new SqlParameter("@clasificacion_contable", producto.DatosGenerales.ClasificacionContable));
                int affected = connectionSql.nonQuery(query, parameters);
                operation = (affected >= 1);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Ex: {0}", ex));
            }
            return operation;
        }

        /// <summary>
        /// 0 when the article has no row there or the query fails.
        /// </summary>
        public float getExist(string cveArt, int claveAlmacen)
        {
            float exist = 0;
            try
            {
                string query = string.Format("SELECT EXIST FROM {0} WHERE CVE_ART=@CVE_ART", getTable(claveAlmacen));
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_ART", cveArt));
                connectionSql.query(query, dataReader =>
                {
                    exist = dataReader.parseToFloat("EXIST", 0F);
                }, parameters);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Ex: {0}", ex));
            }
            return exist;
        }

        /// <summary>
        /// Overwrites EXIST with mult.EXIST; false when the article has no row in that warehouse.
        /// </summary>
        public bool updateExist(MULT mult)
        {
            return update(mult.CVE_ALM, "EXIST", new SqlParameter("@CVE_ART", mult.CVE_ART), new SqlParameter("@EXIST", mult.EXIST));
        }

        public bool updateFechaVenta(MULT mult)
        {
            return update(mult.CVE_ALM, "FCH_ULTVTA", new SqlParameter("@CVE_ART", mult.CVE_ART), new SqlParameter("@FCH_ULTVTA", mult.FCH_ULTVTA));
        }

        public bool updateFechaCompra(MULT mult)
        {
            return update(mult.CVE_ALM, "FCH_ULTCOM", new SqlParameter("@CVE_ART", mult.CVE_ART), new SqlParameter("@FCH_ULTCOM", mult.FCH_ULTCOM));
        }

        /// <summary>
        /// Sets one column of the article's row; errors are written to the console and give false.
        /// </summary>
        private bool update(int claveAlmacen, string column, SqlParameter cveArt, SqlParameter value)
        {
            bool operation = false;
            try
            {
                string query = string.Format("UPDATE {0} SET {1}=@{1} WHERE CVE_ART=@CVE_ART", getTable(claveAlmacen), column);
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(cveArt);
                parameters.Add(value);
                int affected = connectionSql.nonQuery(query, parameters);
                operation = (affected >= 1);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Ex: {0}", ex));
            }
            return operation;
        }

        private string getTable(int claveAlmacen)
        {
            return FormatTableDatabase.getLinkedTableErp(TablasMultialmacen.getTable(claveAlmacen));
        }
    }
}
