/*
 * Saves purchase orders and reads them back with their line items. save inserts the same header
 * into the SAE "COMPO" table and the ERP "COMPO01" table through the constructor's connection. The
 * readers build SQL in private helpers, run it through a fresh SqlConnectionDB and share
 * readOrdenCompra for header columns; getBy then loads lines with getProductosBy, which runs one
 * extra catalog query per line in setDescripcion. Observation texts for headers and lines come
 * from SqlObservacionCompraRepository by their CVE_OBS key.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using Model.Helpers;

namespace Model.Concrete
{
    public class SqlOrdenCompraRepository : IOrdenCompraRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// Without an argument a new SqlConnectionDB is used; only save goes through this field.
        /// </summary>
        public SqlOrdenCompraRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
                connectionSql = new SqlConnectionDB();
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// The two insert counts are added, so success means at least one table took the row: 1
        /// from COMPO plus 0 from COMPO01 still gives true. The second insert runs even when the
        /// first affected nothing.
        /// </summary>
        public bool save(OrdenCompra orden)
        {
            bool save = false;
            int result = 0;
            var tableCOMPO = FormatTableDatabase.getTableSae("COMPO");
            var tableCOMPO01 = FormatTableDatabase.getTableErp("COMPO01");
            result += querySave(orden, tableCOMPO);
            result += querySave(orden, tableCOMPO01);
            save = (result >= 1);
            return save;
        }

        private int querySave(OrdenCompra orden, string tableCompo)
        {
            var query = createInsertSql(orden,tableCompo );
            var result =  connectionSql.nonQuery(query, null);
            return result;
        }

        /// <summary>
        /// Open orders only: rows with ENLAZADO 'T' or STATUS 'C' are dropped, while
        /// getAllOrdenesBy applies no such filter.
        /// </summary>
        public IEnumerable<OrdenCompra> getOrdenesBy(string claveProveedor)
        {
            var ordenes = new List<OrdenCompra>();
            var query = createQueryFilterByProveedor(claveProveedor);
            var sqlConnect = new SqlConnectionDB();
            sqlConnect.query(query, (dataReader) => {
                var orden = new OrdenCompra();
                readOrdenCompra(orden,dataReader);
                ordenes.Add(orden);
            }, null);
            return ordenes;
        }

        public IEnumerable<OrdenCompra> getAllOrdenesBy(string claveProveedor)
        {
            var ordenes = new List<OrdenCompra>();
            var query = createQueryAllByProveedor(claveProveedor);
            var sqlConnect = new SqlConnectionDB();
            sqlConnect.query(query, (dataReader) => {
                var orden = new OrdenCompra();
                readOrdenCompra(orden,dataReader);
                ordenes.Add(orden);
            }, null);
            return ordenes;
        }

        /// <summary>
        /// If no header row matches, the order keeps its constructed values, yet its Productos are
        /// still loaded for the same key.
        /// </summary>
        public OrdenCompra getBy(string clave)
        {
             var orden = new OrdenCompra();
            var query = createQuery(clave);
            var sqlConnect = new SqlConnectionDB();
            sqlConnect.query(query, (dataReader) => {
                readOrdenCompra(orden, dataReader);
            }, null);
            orden.Productos = getProductosBy(clave);
            return orden;
        }

        /// <summary>
        /// Any exception while mapping is printed and swallowed, so fields set before the failing
        /// column keep their values and the rest stay as constructed. DescuentoFinanciero is set to
        /// 0, not read.
        /// </summary>
        private void readOrdenCompra(OrdenCompra orden, IDataReader dataReader)
        {
            try
            {
                orden.Folio = MyHelpers.parseToInt(dataReader, "CVE_DOC", 0);
                orden.ClaveProveedor = MyHelpers.parseToString(dataReader, "CVE_CLPV");
                orden.RefProveedor = MyHelpers.parseToString(dataReader, "SU_REFER");
                orden.FechaRecepcion = MyHelpers.parseToDate(dataReader, "FECHA_REC");
                orden.FechaDocumento = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
                orden.FechaElaboracion = MyHelpers.parseToDate(dataReader, "FECHAELAB");
                orden.Descuento = MyHelpers.parseToFloat(dataReader, "DES_TOT_PORC", 0);
                orden.DescuentoFinanciero = 0;
                orden.NumeroAlmacen = MyHelpers.parseToInt(dataReader, "NUM_ALMA", 0);
                orden.Entrega = MyHelpers.parseToString(dataReader, "OBS_COND");
                orden.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE", 0);
                var idObservacion = MyHelpers.parseToInt(dataReader, "CVE_OBS", 0);
                // A CVE_OBS of 0 or below gives an empty text without querying observations.
                orden.Observacion.Content = getObservacion(idObservacion);
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex));
            }
        }

        public List<ProductoOrdenCompra> getProductosBy(string clave)
        {
            var productos = new List<ProductoOrdenCompra>();
            var query = createQueryPartidas(clave);
            var sqlConnect = new SqlConnectionDB();
            sqlConnect.query(query, (dataReader) => {

                var producto = new ProductoOrdenCompra();
                // A failing column is printed and skipped, and the partly filled line is still
                // added below.
                try
                {
                    producto.Folio = MyHelpers.parseToInt(dataReader, "CVE_DOC", 0);
                    producto.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
                    producto.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
                    producto.Cantidad = MyHelpers.parseToFloat(dataReader, "CANT", 0);
                    producto.PXR = MyHelpers.parseToFloat(dataReader, "PXR", 0);
                    producto.Unidad = MyHelpers.parseToString(dataReader, "UNI_VENTA");
                    producto.Descuento1 = MyHelpers.parseToFloat(dataReader, "DESCU", 0);
                    producto.CostoPorUnidad = MyHelpers.parseToFloat(dataReader, "COST", 0);
                    producto.UnidadEmpaque = MyHelpers.parseToFloat(dataReader, "UNI_EMP", 0);
                    producto.IEPS = MyHelpers.parseToFloat(dataReader, "IMPU1", 0);
                    producto.IVA = MyHelpers.parseToFloat(dataReader, "IMPU4", 0);
                    producto.NumeroPartida = MyHelpers.parseToInt(dataReader, "NUM_PAR", 0);
                    producto.NumeroAlmacen = MyHelpers.parseToInt(dataReader, "NUM_ALM", 0);
                    producto.EsquemaImpuesto = MyHelpers.parseToInt(dataReader, "CVE_ESQ", 0);
                    // ClaveEsquema is the text of the numeric scheme, e.g. 3 becomes "3".
                    producto.ClaveEsquema = producto.EsquemaImpuesto.ToString();
                    var idObservacion = MyHelpers.parseToInt(dataReader, "CVE_OBS", 0);
                    producto.Observacion.Content = getObservacion(idObservacion);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(string.Format("Error: {0}", ex));
                }
              
                productos.Add(producto);
            }, null);
            // Runs only after the line query has been fully read; each line then costs one more
            // query against the article catalog.
            foreach(var  producto in productos)
            {
                setDescripcion(producto);
            }
            return productos;
        }

        /// <summary>
        /// Returns "" for ids of 0 or below, or when the observation repository returns null.
        /// </summary>
        private string getObservacion(int idObservacion)
        {
            string observacion = "";
            if (idObservacion > 0)
            {
                var sqlObsRepo = new SqlObservacionCompraRepository();
                var elemento = sqlObsRepo.getBy(idObservacion);
                if (elemento != null)
                {
                    observacion = elemento.Content;
                }
            }
            return observacion;
        }

        private void setDescripcion(ProductoOrdenCompra producto)
        {
            var query = getQueryDescripcion(producto.Clave);
            var sqlConnect = new SqlConnectionDB();
            // The catalog description replaces the one from the line row; UNI_EMP comes from the
            // catalog only when the line's own value is 0 or negative, e.g. 0 becomes the
            // catalog's 12 while 6 stays 6.
            sqlConnect.query(query, (dataReader) => {
                producto.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
                if(producto.UnidadEmpaque <= 0)
                    producto.UnidadEmpaque = MyHelpers.parseToFloat(dataReader, "UNI_EMP", 0);
            }, null);
        }

        private string getQueryDescripcion(string clave)
        {
            var tableINVE = FormatTableDatabase.getTableSae("INVE");
            var query = string.Format("SELECT TOP 1 DESCR,UNI_EMP FROM {0} WHERE CVE_ART='{1}'", tableINVE, escapeSql(clave));
            return query;
        }

        private string createInsertSql(OrdenCompra orden, string tableCompo)
        {
            // The folio becomes the document key through setFormatClaveSae with width 20 and is
            // also stored plainly in FOLIO; dates below use the current culture's short date
            // format and numbers the current culture's formatting.
            var claveDoc = MyHelpers.setFormatClaveSae(orden.Folio.ToString(),20);
            // Placeholders map 0 CVE_DOC, 1 CVE_CLPV, 2 SU_REFER, 3 to 5 the document date,
            // reception date and again the document date as FECHA_PAG, 6 Subtotal as CAN_TOT, 7
            // TotalIeps as IMP_TOT1, 8 TotalIva as IMP_TOT4, 9 TotalDescuento, 10
            // DescuentoFinanciero, 11 Entrega, 12 the observation key, 13 FOLIO, 14 Descuento as
            // DES_TOT_PORC and 15 CalculoTotal as IMPORTE. TIP_DOC 'o', STATUS 'E', NUM_ALMA 1 and
            // FECHAELAB from GETDATE() are fixed.
            var query = string.Format("INSERT INTO {0}(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,SU_REFER,FECHA_DOC,FECHA_REC,FECHA_PAG,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,TOT_IND,OBS_COND,CVE_OBS,NUM_ALMA,ACT_CXP,ACT_COI,NUM_MONED,TIPCAMB,ENLAZADO,TIP_DOC_E,NUM_PAGOS,FECHAELAB,SERIE,FOLIO,CTLPOL,ESCFD,CONTADO,BLOQ,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG )",tableCompo)
                     + string.Format("VALUES('o','{0}','{1}','E','{2}','{3}','{4}','{5}',NULL,'{6}','{7}','0','0','{8}','{9}','{10}','0','{11}','{12}','1','S','N','1','1','O','O',NULL,GETDATE(),'','{13}','0','N','N','N','0','{14}','{15}','','',NULL,NULL )",
                     escapeSql(claveDoc), escapeSql(orden.ClaveProveedor), escapeSql(orden.RefProveedor), orden.FechaDocumento.ToShortDateString(),orden.FechaRecepcion.ToShortDateString(),
                     orden.FechaDocumento.ToShortDateString(), orden.Subtotal, orden.TotalIeps, orden.TotalIva, orden.TotalDescuento,orden.DescuentoFinanciero, escapeSql(orden.Entrega), orden.Observacion.Clave,
                     orden.Folio, orden.Descuento, orden.CalculoTotal);
            return query;
        }

        private string createQueryFilterByProveedor(string claveProveedor)
        {
            var tableCompo = FormatTableDatabase.getTableSae("COMPO");
            // The column is left-trimmed and the key fully trimmed, so " P1 " matches a stored "
            // P1".
            var query = string.Format("SELECT * FROM {0} WHERE ltrim(CVE_CLPV)='{1}' ", tableCompo, escapeSql(claveProveedor.Trim()) );
            query += "AND ENLAZADO<>'T' AND STATUS<>'C'";
            return query;
        }
        private string createQueryAllByProveedor(string claveProveedor)
        {
            var tableCompo = FormatTableDatabase.getTableSae("COMPO");
            var query = string.Format("SELECT * FROM {0} WHERE ltrim(CVE_CLPV)='{1}' ", tableCompo, escapeSql(claveProveedor.Trim()));
            return query;
        }
        private string createQuery(string clave)
        {
            var tableCompo = FormatTableDatabase.getTableSae("COMPO");
            var query = string.Format("SELECT * FROM {0} WHERE ltrim(CVE_DOC)='{1}'", tableCompo, escapeSql(clave.Trim()));
            return query;
        }

        private string createQueryPartidas(string clave)
        {
            var tablePartidas= FormatTableDatabase.getTableSae("PAR_COMPO");
            // CVE_DOC is cast to int on the server, so a padded key such as "  15" matches clave
            // "15", the quoted clave being converted to int for the comparison.
            var query = string.Format("SELECT * FROM {0} WHERE CAST(CVE_DOC as INT) ='{1}'", tablePartidas, escapeSql(clave.Trim()));
            return query;
        }

        private static string escapeSql(string value)
        {
            // E.g. O'X becomes O''X; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
