/*
 * Reads and writes a product's per-warehouse stock row. Each public method first turns a warehouse
 * key into a table name with TablasMultialmacen.getTable, then passes that name through the
 * virtual getTable to get the full name. It then builds a parameterized statement with one of the
 * private query builders and runs it on connectionSql. save inserts a new row for a Producto,
 * getExist reads EXIST, and the three update methods overwrite EXIST, FCH_ULTVTA or FCH_ULTCOM for
 * one CVE_ART. Every public method catches all exceptions, writes them to the console and returns
 * its default, so false or 0 can mean either no match or a failure.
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

namespace Model.Concrete
{
    public class SqlMultiInveRepository : IMultiInveRepository
    {
        /// <summary>
        /// Connection used by every statement in the class; it is assigned once in the constructor
        /// and not replaced afterwards.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// Any ISqlConnectionDB can be supplied; when the argument is omitted or null, a new
        /// SqlConnectionDB is created, so connectionSql is never null after construction.
        /// </summary>
        public SqlMultiInveRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) {connectionSql = new SqlConnectionDB();}
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Inserts one stock row for producto into the table of warehouse claveAlmacen and returns
        /// true when at least one row was affected. Each parameter name must match a placeholder in
        /// createSqlInsert. SqlClient binds by name, so the order of the Add calls doesn't matter.
        /// </summary>
        public bool save(Producto producto,int claveAlmacen)
        {
            bool operation = false;
            try
            {
                string table = TablasMultialmacen.getTable(claveAlmacen);
                string query = createSqlInsert(table);

                List<IDataParameter> parameters = new List<IDataParameter>();
                // Tipo is cast to char so that TIPO_ELE receives a one-character string; for
                // example, a Tipo whose numeric value is 80 is sent as "P".
                string tipoP = ((char)producto.DatosGenerales.Tipo).ToString() ?? "";
                
                parameters.Add(new SqlParameter("@ART", producto.DatosGenerales.Clave));
                parameters.Add(new SqlParameter("@DESC", producto.DatosGenerales.Descripcion));
                parameters.Add(new SqlParameter("@LIN", producto.DatosGenerales.Linea));
                // Parameter names don't always match column names: UnidadEntrada goes to UNI_MED,
                // and UnidadSalida (via @UNIALTA) goes to UNI_ALT.
                parameters.Add(new SqlParameter("@ENTRADA", producto.DatosGenerales.UnidadEntrada));
                parameters.Add(new SqlParameter("@UNIDADDEEMPAQUE", producto.DatosGenerales.UnidadDeEmpaque));
                parameters.Add(new SqlParameter("@CTR_ALM", producto.DatosGenerales.ControlAlmacen));
                parameters.Add(new SqlParameter("@STOCK_MIN", producto.PreciosYControl.StockMinimo));
                parameters.Add(new SqlParameter("@STOCK_MAX", producto.PreciosYControl.StockMaximo));
                parameters.Add(new SqlParameter("@TIEM_SURT", producto.DatosGenerales.TiempoSurtido));
                parameters.Add(new SqlParameter("@COSTEO", producto.PreciosYControl.Costeo)); 
                parameters.Add(new SqlParameter("@UNIALTA", producto.DatosGenerales.UnidadSalida)); 
                parameters.Add(new SqlParameter("@FACTORENTREUNIDADES", producto.DatosGenerales.FactorEntreUnidades));
                // PreciosYControl.Esquema is bound as @IMPUESTO and stored in the CVE_ESQIMPU
                // column.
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


                int affected = connectionSql.nonQuery(query,parameters);
                operation = (affected >= 1);
            }
            catch (Exception ex)
            {
                // Any exception from resolving the table name, building the parameters or running
                // the insert ends here, and operation stays false.
                System.Console.WriteLine(string.Format("Ex: {0}",ex));
            }
            return operation;
        }

        /// <summary>
        /// Returns the EXIST value of article cveArt in warehouse claveAlmacen. exist stays 0
        /// unless the reader callback assigns it, and parseToFloat is given 0F as its fallback. As
        /// a result, a missing article, a fallback read and a caught error all return the same 0 as
        /// real zero stock.
        /// </summary>
        public float getExist(string cveArt,int claveAlmacen)
        {
            float exist = 0;
            try
            {
                string table = TablasMultialmacen.getTable(claveAlmacen);
                string query = queryGetExist(table);

                List<IDataParameter> parameters = new List<IDataParameter>();
                
                parameters.Add(new SqlParameter("@CVE_ART",cveArt));
                
                connectionSql.query(query, dataReader =>
                {
                    exist = dataReader.parseToFloat("EXIST", 0F);
                }, parameters);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(string.Format("Ex: {0}", ex));
            }
            return exist;
        }

        /// <summary>
        /// Overwrites EXIST with mult.EXIST for mult.CVE_ART in the table of warehouse
        /// mult.CVE_ALM. The value replaces the stored one rather than being added to it, so the
        /// caller must pass the new total. Returns false when no row matches or the statement
        /// fails.
        /// </summary>
        public bool updateExist(MULT mult)
        {
            bool operation = false;
            try
            {
                string table = TablasMultialmacen.getTable(mult.CVE_ALM);
                string query = queryUpdateExist(table);

                List<IDataParameter> parameters = new List<IDataParameter>();

                parameters.Add(new SqlParameter("@CVE_ART",mult.CVE_ART));
                parameters.Add(new SqlParameter("@EXIST",mult.EXIST));
                

                int affected = connectionSql.nonQuery(query, parameters);
                operation = (affected >= 1);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(string.Format("Ex: {0}", ex));
            }
            return operation;
        }

        /// <summary>
        /// Sets FCH_ULTVTA, which save inserts as NULL, to mult.FCH_ULTVTA for one article in
        /// warehouse mult.CVE_ALM; returns true only if a row was changed.
        /// </summary>
        public bool updateFechaVenta(MULT mult)
        {
            bool operation = false;
            try
            {
                string table = TablasMultialmacen.getTable(mult.CVE_ALM);
                string query = queryUpdateFechaVenta(table);

                List<IDataParameter> parameters = new List<IDataParameter>();

                parameters.Add(new SqlParameter("@CVE_ART", mult.CVE_ART));
                parameters.Add(new SqlParameter("@FCH_ULTVTA", mult.FCH_ULTVTA));


                int affected = connectionSql.nonQuery(query, parameters);
                operation = (affected >= 1);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(string.Format("Ex: {0}", ex));
            }
            return operation;
        }

        /// <summary>
        /// Same flow as updateFechaVenta, but it writes FCH_ULTCOM, the other date column that save
        /// leaves NULL.
        /// </summary>
        public bool updateFechaCompra(MULT mult)
        {
            bool operation = false;
            try
            {
                string table = TablasMultialmacen.getTable(mult.CVE_ALM);
                string query = queryUpdateFechaCompra(table);

                List<IDataParameter> parameters = new List<IDataParameter>();

                parameters.Add(new SqlParameter("@CVE_ART", mult.CVE_ART));
                parameters.Add(new SqlParameter("@FCH_ULTCOM", mult.FCH_ULTCOM));


                int affected = connectionSql.nonQuery(query, parameters);
                operation = (affected >= 1);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(string.Format("Ex: {0}", ex));
            }
            return operation;
        }


        /// <summary>
        /// Full name of a stock table; SqlRemoteMultiInveRepository names the linked ERP's.
        /// </summary>
        protected virtual string getTable(string table)
        {
            // The name returned by TablasMultialmacen.getTable is wrapped again here. Every query
            // builder below calls this method, so an override changes the table used by all five
            // public operations.
            return FormatTableDatabase.getTableErp(table);
        }

        /// <summary>
        /// Builds the INSERT for save. Besides the bound parameters, it fixes many columns to
        /// constants: a new row starts with EXIST, COSTO_PROM and ULT_COSTO at 0, FCH_ULTCOM and
        /// FCH_ULTVTA as NULL, NUM_MON 1, STATUS 'A' and FechaAlta from GETDATE(). SQL matches the
        /// column list and the VALUES list by position, so a new column needs its value at the same
        /// index in both strings.
        /// </summary>
        private string createSqlInsert(string table)
        {
            string query = "";
            string nTable = getTable(table);
            query += string.Format("INSERT INTO {0}", nTable);
            query += "(CVE_ART, DESCR, LIN_PROD, CON_SERIE, UNI_MED, UNI_EMP, CTRL_ALM, TIEM_SURT, STOCK_MIN, STOCK_MAX, TIP_COSTEO, NUM_MON, FCH_ULTCOM, COMP_X_REC, FCH_ULTVTA, PEND_SURT, EXIST, COSTO_PROM, ULT_COSTO, CVE_OBS, TIPO_ELE, UNI_ALT, FAC_CONV, APART, CON_LOTE, CON_PEDIMENTO, PESO, VOLUMEN, CVE_ESQIMPU, CVE_BITA, VTAS_ANL_C, VTAS_ANL_M, COMP_ANL_C, COMP_ANL_M, PREFIJO, TALLA, COLOR, CUENT_CONT, CVE_IMAGEN, BLK_CST_EXT, STATUS,CVE_PRODSERV,Comprador,JefeDepartamento,MargenTeorico,UnidadEstandar,Descuento1,Descuento2,Descuento3,Descuento4,Descuento5,Descuento6,FechaAlta,CVE_PROV,CVE_PROVCAT,clasificacion_contable)";
            query += "VALUES(@ART,@DESC,@LIN,'N',@ENTRADA,@UNIDADDEEMPAQUE,@CTR_ALM,@TIEM_SURT,@STOCK_MIN,@STOCK_MAX,@COSTEO,1,NULL,0,NULL,0,0,0,0,0,@TIPOELEMEMTON,@UNIALTA,@FACTORENTREUNIDADES,0,'N','N',@PESO,@VOLUMEN,@IMPUESTO,NULL,0,0,0,0,NULL,NULL,NULL,NULL,'','N','A',@CVE_PRODSERV,@Comprador,@JefeDepartamento,@MargenTeorico,@UnidadEstandar,@Descuento1,@Descuento2,@Descuento3,@Descuento4,@Descuento5,@Descuento6,GETDATE(),@CVE_PROV,@CVE_PROVCAT,@clasificacion_contable)";
            return query;
        }

        private string queryGetExist(string table)
        {
            string query = "";
            string nTable = getTable(table);
            query += string.Format("SELECT EXIST FROM {0} WHERE CVE_ART=@CVE_ART", nTable);
            return query;
        }

        /// <summary>
        /// Every row with the given CVE_ART gets the new EXIST, and the affected count that
        /// updateExist checks includes all of them.
        /// </summary>
        private string queryUpdateExist(string table)
        {
            string query = "";
            string nTable = getTable(table);
            query += string.Format("UPDATE {0} SET EXIST=@EXIST WHERE CVE_ART=@CVE_ART", nTable);
            return query;
        }

        private string queryUpdateFechaCompra(string table)
        {
            string query = "";
            string nTable = getTable(table);
            query += string.Format("UPDATE {0} SET FCH_ULTCOM=@FCH_ULTCOM WHERE CVE_ART=@CVE_ART", nTable);
            return query;
        }

        private string queryUpdateFechaVenta(string table)
        {
            string query = "";
            string nTable = getTable(table);
            query += string.Format("UPDATE {0} SET FCH_ULTVTA=@FCH_ULTVTA WHERE CVE_ART=@CVE_ART", nTable);
            return query;
        }
    }
}
