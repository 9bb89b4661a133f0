/*
 * Reads purchase-return documents and their line items from the COMPD and PAR_COMPD tables, whose
 * names come from FormatTableDatabase.getTableSae, and attaches supplier data from
 * SqlProveedorRepository. Each query is built as a string with single quotes doubled by escapeSql.
 * Each query runs through a new SqlConnectionDB, whose query method is given a callback that
 * receives the data reader. The supplier lookup returns documents with supplier and line items
 * filled in. The folio lookup returns only the header with its supplier. Each line item with a
 * positive observation id triggers one more lookup through SqlObservacionCompraRepository.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Data;
using Model.Abstract;
using Model.Entities;
using Model.Helpers;

namespace Model.Concrete
{
    public class SqlAltaCompraDevolucionSaeRepository : IAltaCompraDevolucionSaeRepository
    {
        /// <summary>
        /// For each header row, the callback fills the header, then the supplier, then the line
        /// items. readPartidas needs FolioDevolucion, which readCompra sets, so that order matters.
        /// For N documents this means N line-item queries plus N supplier lookups. A null
        /// claveProveedor throws on Trim before any query runs.
        /// </summary>
        public IEnumerable<AltaCompraDevolucionSae> getByClaveProveedor(string claveProveedor)
        {
            var devoluciones = new List<AltaCompraDevolucionSae>();

            string query = getQueryByProveedor(claveProveedor);
            var connectionSql = new Model.Shared.SqlConnectionDB();

            connectionSql.query(query, (dataReader) =>
            {
                var altaCompraDevolucion = new AltaCompraDevolucionSae();
                readCompra(altaCompraDevolucion, dataReader);
                setDatosProveedor(altaCompraDevolucion);
                readPartidas(altaCompraDevolucion);
                devoluciones.Add(altaCompraDevolucion);
            });

            return devoluciones;
        }
        /// <summary>
        /// Returns null when no header row matches. Line items are not loaded here, so Partidas
        /// keeps whatever the entity starts with.
        /// </summary>
        public AltaCompraDevolucionSae getByFolioDocumento(string folio)
        {
            var altaCompraDevolucion = getAltaDevolucionSae(folio);
            if (altaCompraDevolucion != null)
            {
                setDatosProveedor(altaCompraDevolucion);
            }
            return altaCompraDevolucion;
        }
        /// <summary>
        /// The callback replaces altaDevolucion for every row it receives, so if several rows came
        /// back the last one would win. With no rows, the initial null is returned.
        /// </summary>
        private AltaCompraDevolucionSae getAltaDevolucionSae(string folio)
        {
            AltaCompraDevolucionSae altaDevolucion = null;

            string query = getQuery(folio);
            var connectionSql = new Model.Shared.SqlConnectionDB();

            connectionSql.query(query, (dataReader) =>
            {
                altaDevolucion = new AltaCompraDevolucionSae();
                this.readCompra(altaDevolucion, dataReader);
            });

            return altaDevolucion;
        }
        /// <summary>
        /// Column names do not map one-to-one to property names: CONDICION fills EntregarA and
        /// CVE_PEDI fills ReferenciaProveedor. The 0 given with NUM_ALMA is the second argument
        /// passed to parseToInt.
        /// </summary>
        private void readCompra(AltaCompraDevolucionSae altaDevolucion, IDataReader dataReader)
        {
            altaDevolucion.FolioDevolucion = dataReader.parseToString("CVE_DOC");
            altaDevolucion.ClaveProveedor = dataReader.parseToString("CVE_CLPV");
            altaDevolucion.NumeroAlmacen = dataReader.parseToInt("NUM_ALMA", 0);
            altaDevolucion.EntregarA = dataReader.parseToString("CONDICION");
            altaDevolucion.ReferenciaProveedor = dataReader.parseToString("CVE_PEDI");
            altaDevolucion.FechaDoc = dataReader.parseToDate("FECHA_DOC");
            altaDevolucion.FechaRec = dataReader.parseToDate("FECHA_REC");
        }
        /// <summary>
        /// The folio is used exactly as read, without Trim. The match in PAR_COMPD therefore
        /// depends on CVE_DOC having the same padding there, whereas the header queries use ltrim.
        /// </summary>
        private void readPartidas(AltaCompraDevolucionSae altaDevolucion)
        {
            string query = getQueryPartidas(altaDevolucion.FolioDevolucion);
            var connectionSql = new Model.Shared.SqlConnectionDB();
            connectionSql.query(query, (dataReader) =>
            {
                var partida = new AltaCompraDevolucionSae_Partida();
                partida.Cantidad = dataReader.parseToFloat("PXS", 0);
                partida.Producto = dataReader.parseToString("CVE_ART");
                partida.TipoProducto = dataReader.parseToString("TIPO_PROD");
                partida.UnidadMedida = dataReader.parseToString("UNI_VENTA");
                partida.Existencia = dataReader.parseToFloat("EXIST", 0);
                partida.Descuento = dataReader.parseToFloat("DESC1", 0);
                partida.Ieps = dataReader.parseToFloat("IMPU1", 0);
                partida.Iva = dataReader.parseToFloat("IMPU4", 0);
                partida.PrecioUnitario = dataReader.parseToFloat("PREC", 0);
                partida.CostoPorUnidad = dataReader.parseToFloat("COST", 0);
                partida.NumPartida = dataReader.parseToInt("NUM_PAR", 0);
                partida.NumeroAlmacen = dataReader.parseToInt("NUM_ALM", 0);
                // obtener observacion
                var idObservacion = dataReader.parseToInt("CVE_OBS", 0);
                // Observacion must already exist on the new line item. For an id of 0 or less, an
                // empty string is stored.
                partida.Observacion.Content = getObservacion(idObservacion);
                // add a altaDevolucion
                altaDevolucion.Partidas.Add(partida);
            });
        }

        /// <summary>
        /// Returns "" when the id is not positive or when the repository returns null. Otherwise it
        /// returns the stored content.
        /// </summary>
        private string getObservacion(int idObservacion)
        {
            string content = "";
            if (idObservacion > 0)
            {
                var sqlObservacionCompraRepository = new SqlObservacionCompraRepository();
                var observacion = sqlObservacionCompraRepository.getBy(idObservacion);
                if (observacion != null)
                {
                    content = observacion.Content;
                }
            }
            return content;
        }

        /// <summary>
        /// Looks up the supplier by the ClaveProveedor that readCompra set, so it must run after
        /// readCompra. Whatever getBy returns is passed to setProveedor.
        /// </summary>
        private void setDatosProveedor(AltaCompraDevolucionSae altaDevolucion)
        {
            Proveedor proveedor = getProveedor(altaDevolucion.ClaveProveedor);
            altaDevolucion.setProveedor(proveedor);
        }
        private Proveedor getProveedor(string cveProveedor)
        {
            var repositoryProveedor = new SqlProveedorRepository();
            var result = repositoryProveedor.getBy(cveProveedor);
            return result;
        }

        /// <summary>
        /// The folio is trimmed and compared with ltrim(CVE_DOC), so leading spaces in the column
        /// do not block a match. For example, "  123 " is sent as '123'. A null folio throws on
        /// Trim.
        /// </summary>
        private string getQuery(string cveDoc)
        {
            string tableCompd = FormatTableDatabase.getTableSae("COMPD");
            string query = String.Format("SELECT TOP 1 CVE_DOC,CVE_CLPV,CVE_VEND,CONDICION,FECHA_DOC,CVE_PEDI,NUM_ALMA,FECHA_REC FROM {0} WHERE ltrim(CVE_DOC)='{1}'", tableCompd, escapeSql(cveDoc.Trim()));
            return query;
        }
        /// <summary>
        /// Keeps rows for the trimmed, escaped supplier key whose ENLAZADO is not 'T' and whose
        /// STATUS is not 'C'.
        /// </summary>
        private string getQueryByProveedor(string cveProveedor)
        {
            string tableCompd = FormatTableDatabase.getTableSae("COMPD");
            string query = "";
            query += String.Format("SELECT CVE_DOC,CVE_CLPV,CVE_VEND,CONDICION,FECHA_DOC,CVE_PEDI,NUM_ALMA,FECHA_REC FROM {0} ", tableCompd);
            query += String.Format("WHERE ENLAZADO <> 'T' AND STATUS<> 'C' AND ltrim(CVE_CLPV)='{0}'", escapeSql(cveProveedor.Trim()));

            return query;
        }

        private string getQueryPartidas(string folio)
        {
            string tablePar_Compd = FormatTableDatabase.getTableSae("PAR_COMPD");
            string query = "";
            query += String.Format("SELECT * FROM {0} WHERE CVE_DOC='{1}' ", tablePar_Compd, escapeSql(folio));

            return query;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL literal; for example, AB'C
        /// becomes AB''C. Null stays null, which String.Format writes as an empty literal.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
