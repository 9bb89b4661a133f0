/*
 * Reads quotation documents from the FACTC table, with line items from PAR_FACTC joined to INVE
 * for stock levels. Each document is enriched with a vendor from SqlVENDRepository and a client
 * from SqlClienteSaeRepository. Each query string embeds values escaped by escapeSql and runs on a
 * new SqlConnectionDB through a reader callback. The client lookup returns documents with vendor,
 * client and line items. The folio lookup returns only the header with vendor and client.
 */
using FirebirdSql.Data.FirebirdClient;
using Model.Abstract;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Data;

namespace Model.Concrete
{
    public class SqlAltaCotizacionSaeRepository : IAltaCotizacionSaeRepository
    {
        /// <summary>
        /// For each header row, the callback fills the header, then the vendor and client, then the
        /// line items. The later steps depend on ClaveVendedor, ClaveCliente and Folio set by
        /// readCotizacion. Each document costs one line-item query plus two lookups.
        /// </summary>
        public IEnumerable<AltaCotizacionSae> getByClaveCliente(string claveCliente)
        {
            List<AltaCotizacionSae> cotizaciones = new List<AltaCotizacionSae>();

            string query = this.getQueryByCliente(claveCliente);
            var connectionSql = new Model.Shared.SqlConnectionDB();
            connectionSql.query(query, (dataReader) =>
            {
                var altaCotizacion = new AltaCotizacionSae();
                this.readCotizacion(altaCotizacion, dataReader);
                setDatosVendAndCliente(altaCotizacion);
                readPartidas(altaCotizacion);
                // agregando la cotizacion
                cotizaciones.Add(altaCotizacion);
            });

            return cotizaciones;
        }
        /// <summary>
        /// Returns null when no row matches. Line items are not loaded on this path.
        /// </summary>
        public AltaCotizacionSae getByFolioDocumento(string folio) {
            var altaCotizacion = this.getAltaCotizacionSae(folio);
            if (altaCotizacion != null) {
                setDatosVendAndCliente(altaCotizacion);
            }
            return altaCotizacion;
        }
        /// <summary>
        /// Unlike the purchase repositories, the line-item query trims the folio and applies LTRIM
        /// to CVE_DOC. Stock comes from the INVE join rather than from the line-item table alone.
        /// </summary>
        private void readPartidas(AltaCotizacionSae altaCotizacion)
        {
            // sql query partidas
            string query = this.getQueryPartidas(altaCotizacion.Folio);
            var connectionSql = new Model.Shared.SqlConnectionDB();
            connectionSql.query(query, (dataReader) =>
            {
                // creando un registro de tipo partida
                var partida = new AltaCotizacionSae_Partida();
                // Quantity comes from CANT. COMI is read into Comision, which the purchase line
                // items do not carry.
                partida.Cantidad = dataReader.parseToFloat("CANT", 0);
                partida.Producto = dataReader.parseToString("CVE_ART");
                partida.TipoProd = dataReader.parseToString("TIPO_PROD");
                partida.Unidad = dataReader.parseToString("UNI_VENTA");
                partida.Existencia = dataReader.parseToFloat("EXIST", 0);
                partida.Descuento = dataReader.parseToFloat("DESC1", 0);
                partida.Ieps = dataReader.parseToFloat("IMPU1", 0);
                partida.Iva = dataReader.parseToFloat("IMPU4", 0);
                partida.Comision = dataReader.parseToFloat("COMI", 0);
                partida.PrecioUnitario = dataReader.parseToFloat("PREC", 0);
                partida.Costo = dataReader.parseToFloat("COST", 0);
                partida.NumPartida = dataReader.parseToInt("NUM_PAR", 0);
                partida.NumeroAlmacen = dataReader.parseToInt("NUM_ALM", 0);
                // agregando la partida
                altaCotizacion.Partidas.Add(partida);
            });
        }
        /// <summary>
        /// Resolves the vendor first and then the client, and passes both results to the entity
        /// unchanged.
        /// </summary>
        private void setDatosVendAndCliente(AltaCotizacionSae altaCotizacion) {
            VEND vendedor = getVendedor(altaCotizacion.ClaveVendedor);
            ClienteSae cliente = getCliente(altaCotizacion.ClaveCliente);
            altaCotizacion.setVendedor(vendedor);
            altaCotizacion.setCliente(cliente);
        }
        /// <summary>
        /// Each row received replaces altaCotizacion, so the last row wins. With no rows, null is
        /// returned.
        /// </summary>
        private AltaCotizacionSae getAltaCotizacionSae(string folio) {
            AltaCotizacionSae altaCotizacion = null;

            string query = getQuery(folio);
            var connectionSql = new Model.Shared.SqlConnectionDB();

            connectionSql.query(query, (dataReader) =>
            {
                altaCotizacion = new AltaCotizacionSae();
                this.readCotizacion(altaCotizacion, dataReader);
            });

            return altaCotizacion;
        }
        /// <summary>
        /// NUM_ALMA is read into Almacen, with 0 passed as the second argument, and CVE_PEDI is
        /// read into SuPedido.
        /// </summary>
        private void readCotizacion(AltaCotizacionSae altaCotizacion, IDataReader dataReader) {
            altaCotizacion.Folio = dataReader.parseToString("CVE_DOC");
            altaCotizacion.ClaveCliente = dataReader.parseToString("CVE_CLPV");
            altaCotizacion.ClaveVendedor = dataReader.parseToString("CVE_VEND");
            altaCotizacion.Almacen = dataReader.parseToInt("NUM_ALMA",0);
            altaCotizacion.Condicion = dataReader.parseToString("CONDICION");
            altaCotizacion.Fecha = dataReader.parseToDate("FECHA_DOC");
            altaCotizacion.SuPedido = dataReader.parseToString("CVE_PEDI");
        }
        /// <summary>
        /// Creates a new SqlClienteSaeRepository on each call, so each document gets its own client
        /// lookup.
        /// </summary>
        private ClienteSae getCliente(string claveCliente) {
            var repositoryClienteSae = new SqlClienteSaeRepository();
            var result = repositoryClienteSae.getClienteByClave(claveCliente);
            return result;
        }
        /// <summary>
        /// Creates a new SqlVENDRepository on each call, so each document gets its own vendor
        /// lookup.
        /// </summary>
        private VEND getVendedor(string cveVend) {
            var repository = new SqlVENDRepository();
            var vend = repository.getByClave(cveVend);
            return vend;
        }
        /// <summary>
        /// Compares the trimmed folio with ltrim(CVE_DOC). A null folio throws on Trim before any
        /// query is built.
        /// </summary>
        private string getQuery(string cveDoc) {
            string tableFac = FormatTableDatabase.getTableSae("FACTC");
            string query = String.Format("SELECT TOP 1 CVE_DOC,CVE_CLPV,CVE_VEND,NUM_ALMA,CONDICION,FECHA_DOC,CVE_PEDI FROM {0} WHERE ltrim(CVE_DOC)='{1}'", tableFac, escapeSql(cveDoc.Trim()));
            return query;
        }
        /// <summary>
        /// Filters by the trimmed client key and keeps only rows whose ENLAZADO is not 'T' and
        /// whose STATUS is not 'C'.
        /// </summary>
        private string getQueryByCliente(string cveCliente)
        {
            string tableFac = FormatTableDatabase.getTableSae("FACTC");
            string query = "";
            query += String.Format("SELECT CVE_DOC,CVE_CLPV,CVE_VEND,NUM_ALMA,CONDICION,FECHA_DOC,CVE_PEDI FROM {0} ", tableFac);
            query += String.Format("WHERE ENLAZADO <> 'T' AND STATUS<> 'C' AND ltrim(CVE_CLPV)='{0}'", escapeSql(cveCliente.Trim()));

            return query;
        }
        /// <summary>
        /// The LEFT JOIN keeps line items whose CVE_ART has no INVE row. In that case EXIST comes
        /// back NULL and is handed to parseToFloat with 0 as the second argument.
        /// </summary>
        private string getQueryPartidas(string folio) {
            string tablePar_Factc = FormatTableDatabase.getTableSae("PAR_FACTC");
            string tableInve = FormatTableDatabase.getTableSae("INVE");
            string query = "";
            query += String.Format("SELECT {0}.*,EXIST FROM {1} ", tablePar_Factc, tablePar_Factc);
            query += String.Format("LEFT JOIN {0} ON {1}.CVE_ART={2}.CVE_ART ", tableInve, tablePar_Factc, tableInve);
            query += String.Format("WHERE LTRIM(CVE_DOC)='{0}' ", escapeSql(folio.Trim()));
           
            return query;
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside its literal. Null stays null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
