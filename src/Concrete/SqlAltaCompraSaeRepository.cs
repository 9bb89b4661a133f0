/*
 * Reads purchase documents and their line items from the COMPC and PAR_COMPC tables and attaches
 * supplier data from SqlProveedorRepository. Each query string embeds values escaped by escapeSql
 * and runs on a new SqlConnectionDB through a reader callback. The supplier lookup returns full
 * documents: header, supplier, line items and a warehouse number taken from the first line item.
 * The folio lookup returns only the header with its supplier. Line items with a positive
 * observation id also query SqlObservacionCompraRepository.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Model.Abstract;
using Model.Entities;
using Model.Helpers;

namespace Model.Concrete
{
    public class SqlAltaCompraSaeRepository : IAltaCompraSaeRepository
    {
        /// <summary>
        /// The steps are ordered on purpose. readCompra sets Folio and ClaveProveedor, which the
        /// supplier and line-item steps need. NumeroAlmacen can only be set after readPartidas has
        /// filled Partidas. A null claveProveedor throws on Trim.
        /// </summary>
        public IEnumerable<AltaCompraSae> getByClaveProveedor(string claveProveedor) {
            var compras = new List<AltaCompraSae>();

            string query = getQueryByProveedor(claveProveedor);
            var connectionSql = new Model.Shared.SqlConnectionDB();

            connectionSql.query(query, (dataReader) =>
            {
                var altaCompra = new AltaCompraSae();
                this.readCompra(altaCompra, dataReader);
                setDatosProveedor(altaCompra);
                readPartidas(altaCompra);
                // Takes the header warehouse from the first line item, or 0 when the document has
                // none. For example, items in warehouses 3 and 5 give 3.
                altaCompra.NumeroAlmacen = altaCompra.Partidas.FirstOrDefault()?.NumeroAlmacen ?? 0;
                compras.Add(altaCompra);
            });

            return compras;
        }
        /// <summary>
        /// Returns null when no header matches. Partidas is not filled here, and NumeroAlmacen is
        /// not set from any line item.
        /// </summary>
        public AltaCompraSae getByFolioDocumento(string folio) { 
            var altaCompra = getAltaCompraSae(folio);
            if (altaCompra != null) {
                setDatosProveedor(altaCompra);
            }           
            return altaCompra;
        }
        /// <summary>
        /// Each row received replaces altaCompra, so with several rows the last one wins. With no
        /// rows, null is returned.
        /// </summary>
        private AltaCompraSae getAltaCompraSae(string folio) {
            AltaCompraSae altaCompra = null;

            string query = getQuery(folio);
            var connectionSql = new Model.Shared.SqlConnectionDB();

            connectionSql.query(query, (dataReader) =>
            {
                altaCompra = new AltaCompraSae();
                this.readCompra(altaCompra, dataReader);
            });
            
            return altaCompra;
        }
        /// <summary>
        /// OBS_COND fills EntregaA and SU_REFER fills ReferenciaProveedor. Unlike the return
        /// repository, no warehouse number is read from the header here.
        /// </summary>
        private void readCompra(AltaCompraSae altaCompra, IDataReader dataReader) {
            altaCompra.Folio = dataReader.parseToString("CVE_DOC");
            altaCompra.ClaveProveedor = dataReader.parseToString("CVE_CLPV");
            altaCompra.EntregaA = dataReader.parseToString("OBS_COND");
            altaCompra.ReferenciaProveedor = dataReader.parseToString("SU_REFER");
            altaCompra.FechaDoc = dataReader.parseToDate("FECHA_DOC");
            altaCompra.FechaRec = dataReader.parseToDate("FECHA_REC");
            altaCompra.FechaPag = dataReader.parseToDate("FECHA_PAG");
        }
        /// <summary>
        /// Quantity is read from PXR and the discount from DESCU. The folio is embedded without
        /// Trim, so the padding must match PAR_COMPC.CVE_DOC.
        /// </summary>
        private void readPartidas(AltaCompraSae altaCompra)
        {
            string query = getQueryPartidas(altaCompra.Folio);
            var connectionSql = new Model.Shared.SqlConnectionDB();
            connectionSql.query(query, (dataReader) =>
            {
                var partida = new AltaCompraSae_Partida();
                partida.Cantidad = dataReader.parseToFloat("PXR", 0);
                partida.Producto = dataReader.parseToString("CVE_ART");
                partida.TipoProducto = dataReader.parseToString("TIPO_PROD");
                partida.UnidadMedida = dataReader.parseToString("UNI_VENTA");
                partida.Existencia = dataReader.parseToFloat("EXIST", 0);
                partida.Descuento = dataReader.parseToFloat("DESCU", 0);
                partida.Ieps = dataReader.parseToFloat("IMPU1", 0);
                partida.Iva = dataReader.parseToFloat("IMPU4", 0);
                partida.PrecioUnitario = dataReader.parseToFloat("PREC", 0);
                partida.CostoPorUnidad = dataReader.parseToFloat("COST", 0);
                partida.NumPartida = dataReader.parseToInt("NUM_PAR", 0);
                partida.NumeroAlmacen = dataReader.parseToInt("NUM_ALM", 0);
                
                // CVE_ESQ is read only for purchase line items and is stored in Esquema, with 0
                // passed as the second argument.
                partida.Esquema = dataReader.parseToInt("CVE_ESQ", 0);
                // obtener observacion
                var idObservacion = dataReader.parseToInt("CVE_OBS", 0);
                // Observacion must already exist on the new line item. A non-positive id stores an
                // empty string without any lookup.
                partida.Observacion.Content = getObservacion(idObservacion);
                // add a altaCompra
                altaCompra.Partidas.Add(partida);
            });
        }

        /// <summary>
        /// Returns "" for an id of 0 or less or when getBy returns null. Otherwise it returns the
        /// observation content.
        /// </summary>
        private string getObservacion(int idObservacion) {
            string content = "";
            if (idObservacion > 0) {
                var sqlObservacionCompraRepository = new SqlObservacionCompraRepository();
                var observacion = sqlObservacionCompraRepository.getBy(idObservacion);
                if (observacion != null) {
                    content = observacion.Content;
                }
            }
            return content;
        }

        /// <summary>
        /// Relies on ClaveProveedor having been set by readCompra.
        /// </summary>
        private void setDatosProveedor(AltaCompraSae altaCompra)
        {
            Proveedor proveedor = getProveedor(altaCompra.ClaveProveedor);
            altaCompra.setProveedor(proveedor);
            
        }
        private Proveedor getProveedor(string cveProveedor)
        {
            var repositoryProveedor = new SqlProveedorRepository();
            var result = repositoryProveedor.getBy(cveProveedor);
            return result;
        }

        /// <summary>
        /// Trims the folio and compares it with ltrim(CVE_DOC), so leading spaces stored in the
        /// column are ignored. Trailing spaces stored in the column are not trimmed.
        /// </summary>
        private string getQuery(string cveDoc)
        {
            string tableCompc = FormatTableDatabase.getTableSae("COMPC");
            string query = String.Format("SELECT TOP 1 CVE_DOC,CVE_CLPV,OBS_COND,FECHA_DOC,FECHA_REC,FECHA_PAG,SU_REFER FROM {0} WHERE ltrim(CVE_DOC)='{1}'", tableCompc, escapeSql(cveDoc.Trim()));
            return query;
        }
        /// <summary>
        /// Filters by the trimmed supplier key and keeps only rows whose ENLAZADO is not 'T' and
        /// whose STATUS is not 'C'.
        /// </summary>
        private string getQueryByProveedor(string cveProveedor)
        {
            string tableCompc = FormatTableDatabase.getTableSae("COMPC");
            string query = "";
            query += String.Format("SELECT CVE_DOC,CVE_CLPV,OBS_COND,FECHA_DOC,FECHA_REC,FECHA_PAG,SU_REFER FROM {0} ", tableCompc);
            query += String.Format("WHERE ENLAZADO <> 'T' AND STATUS<> 'C' AND ltrim(CVE_CLPV)='{0}'", escapeSql(cveProveedor.Trim()));

            return query;
        }

        private string getQueryPartidas(string folio)
        {
            string tablePar_Compc = FormatTableDatabase.getTableSae("PAR_COMPC");
            string query = "";
            query += String.Format("SELECT * FROM {0} WHERE CVE_DOC='{1}' ", tablePar_Compc, escapeSql(folio));
           
            return query;
        }

        /// <summary>
        /// Doubles single quotes so the value cannot end its SQL literal early; for example, X'Y
        /// becomes X''Y. A null value stays null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
