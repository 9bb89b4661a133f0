/*
 * Reads invoice headers from the FACTF table and their line items from PAR_FACTF, building
 * AltaFacturaSae objects for callers of IAltaFacturacionSaeRepository. Every query string is
 * assembled by a private helper, executed on a new SqlConnectionDB with a per-row callback, and
 * the header row is mapped by readCotizacion. Fetching by client also loads vendor, client and
 * line items for each document found, while fetching by folio loads only the header with its
 * vendor and client. Vendor, client and observation lookups each create their own repository, so
 * work grows with the number of documents and lines.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;

namespace Model.Concrete
{
    public class SqlAltaFacturaSaeRepository : IAltaFacturacionSaeRepository
    {
        public IEnumerable<AltaFacturaSae> getByClaveCliente(string claveCliente)
        {
            List<AltaFacturaSae> facturas = new List<AltaFacturaSae>();
            string query = getQueryByCliente(claveCliente);
            SqlConnectionDB sqlDB = new SqlConnectionDB();
            // Each header row triggers its own vendor, client and partidas queries inside this
            // callback, so the query count grows with the number of open documents.
            sqlDB.query(query, (dataReader) =>
            {
                AltaFacturaSae altaFactura = new AltaFacturaSae();
                readCotizacion(altaFactura, dataReader);
                setDatosVendAndCliente(altaFactura);
                readPartidas(altaFactura);
                facturas.Add(altaFactura);
            });
            return facturas;
        }

        public AltaFacturaSae getByFolioDocumento(string folio)
        {
            // Line items are not loaded here; callers needing Partidas must use the client lookup.
            AltaFacturaSae altaFactura = getAltaCotizacionSae(folio);
            // Null comes back when no FACTF row matched the folio, and enrichment is skipped.
            if (altaFactura != null)
            {
                setDatosVendAndCliente(altaFactura);
            }
            return altaFactura;
        }

        private void readPartidas(AltaFacturaSae altaFactura)
        {
            string query = getQueryPartidas(altaFactura.Folio);
            SqlConnectionDB sqlDB = new SqlConnectionDB();
            sqlDB.query(query, (dataReader) =>
            {
                var partida = new AltaFacturaSae_Partida();
                // Quantity is read from CANT, unlike the FACTR reader, which uses PXS.
                partida.Cantidad = MyHelpers.parseToFloat(dataReader, "CANT");
                partida.Producto = MyHelpers.parseToString(dataReader, "CVE_ART");
                partida.TipoProd = MyHelpers.parseToString(dataReader, "TIPO_PROD");
                partida.Unidad = MyHelpers.parseToString(dataReader, "UNI_VENTA");
                partida.Existencia = MyHelpers.parseToFloat(dataReader, "EXIST");
                partida.Descuento = MyHelpers.parseToFloat(dataReader, "DESC1");
                partida.Ieps = MyHelpers.parseToFloat(dataReader, "IMPU1");
                partida.Iva = MyHelpers.parseToFloat(dataReader, "IMPU4");
                partida.Comision = MyHelpers.parseToFloat(dataReader, "COMI");
                partida.PrecioUnitario = MyHelpers.parseToFloat(dataReader, "PREC");
                partida.NumPartida = MyHelpers.parseToInt(dataReader, "NUM_PAR");
                partida.NumeroAlmacen = MyHelpers.parseToInt(dataReader, "NUM_ALM");
                // CVE_ESQ is mapped to Esquema here, a field the FACTR line reader does not fill.
                partida.Esquema = MyHelpers.parseToInt(dataReader, "CVE_ESQ");

                // Observation text is resolved per line; ids of 0 or less, and ids with no record,
                // both yield an empty string.
                int idObservacion = MyHelpers.parseToInt(dataReader, "CVE_OBS");
                partida.Observacion.Content = getObservacion(idObservacion);

                altaFactura.Partidas.Add(partida);
            });
        }

        private string getObservacion(int idObservacion)
        {
            string observacion = "";
            // Zero or negative ids mean no observation and avoid a repository call.
            if (idObservacion > 0)
            {
                var repo = new ConcreteSae7.SqlOBS_DOCFRepository(null);
                var obs = repo.getBy(idObservacion);
                if (obs != null)
                {
                    observacion = obs.STR_OBS;
                }
            }
            return observacion;
        }

        private void setDatosVendAndCliente(AltaFacturaSae altaCotizacion)
        {
            // Vendor and client are fetched by the claves readCotizacion stored, so the header
            // must be mapped before this runs.
            VEND vnd = getVendedor(altaCotizacion.ClaveVendedor);
            ClienteSae cliente = getCliente(altaCotizacion.ClaveCliente);
            altaCotizacion.setVendedor(vnd);
            altaCotizacion.setCliente(cliente);
        }

        private AltaFacturaSae getAltaCotizacionSae(string folio)
        {
            AltaFacturaSae altaFactura = null;
            string query = getQuery(folio);
            SqlConnectionDB sqlDB = new SqlConnectionDB();
            sqlDB.query(query, (dataReader) =>
            {
                // Because the query is TOP 1, this runs at most once; zero rows leave altaFactura
                // null.
                altaFactura = new AltaFacturaSae();
                this.readCotizacion(altaFactura, dataReader);
            });
            return altaFactura;
        }

        /// <summary>
        /// Maps one FACTF header row; both queries in this class select every column read here.
        /// </summary>
        private void readCotizacion(AltaFacturaSae altaFactura, IDataReader dataReader)
        {
            altaFactura.Folio = MyHelpers.parseToString(dataReader, "CVE_DOC");
            altaFactura.ClaveCliente = MyHelpers.parseToString(dataReader, "CVE_CLPV");
            altaFactura.ClaveVendedor = MyHelpers.parseToString(dataReader, "CVE_VEND");
            // NUM_ALMA is included in both SELECT lists that feed this reader.
            altaFactura.NumeroAlmacen = MyHelpers.parseToInt(dataReader, "NUM_ALMA");
            altaFactura.Condicion = MyHelpers.parseToString(dataReader, "CONDICION");
            altaFactura.Fecha = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
            altaFactura.SuPedido = MyHelpers.parseToString(dataReader, "CVE_PEDI");
        }

        private ClienteSae getCliente(string claveCliente)
        {
            var repo = new SqlClienteSaeRepository(null);
            ClienteSae cliente = repo.getClienteByClave(claveCliente);
            return cliente;
        }

        private VEND getVendedor(string cveVend)
        {
            var repo = new Model.ConcreteSae7.SqlVENDRepository();
            var vnd = repo.getByClave(cveVend);
            return vnd;
        }

        private string getQuery(string cveDoc)
        {
            var tabla = FormatTableDatabase.getTableSae("FACTF");
            // Input is trimmed and single quotes are doubled so the value stays one SQL literal;
            // the stored folio is left-trimmed before comparison.
            string sql = String.Format("SELECT TOP 1 CVE_DOC,CVE_CLPV,CVE_VEND,NUM_ALMA,CONDICION,FECHA_DOC,CVE_PEDI FROM {0} " +
                "WHERE ltrim(CVE_DOC)='{1}'", tabla, cveDoc.Trim().Replace("'", "''"));
            return sql;
        }

        private string getQueryByCliente(string cveCliente)
        {
            var tabla = FormatTableDatabase.getTableSae("FACTF");
            string sql = String.Format("SELECT CVE_DOC,CVE_CLPV,CVE_VEND,NUM_ALMA,CONDICION,FECHA_DOC,CVE_PEDI FROM {0} " +
                "WHERE ltrim(CVE_CLPV)='{1}' AND ENLAZADO<>'T' AND STATUS<>'C'", tabla, cveCliente.Trim().Replace("'", "''"));
            return sql;
        }

        private string getQueryPartidas(string folio)
        {
            var tabla = FormatTableDatabase.getTableSae("PAR_FACTF");
            var tableInve = FormatTableDatabase.getTableSae("INVE");
            string sql = "";
            // Returns all line columns plus inventory EXIST; the LEFT JOIN on CVE_ART keeps lines
            // even when the article has no inventory row.
            sql += String.Format("SELECT {0}.*,EXIST FROM {1} ", tabla, tabla);
            sql += String.Format("LEFT JOIN {0} ON {1}.CVE_ART={2}.CVE_ART ", tableInve, tabla, tableInve);
            sql += String.Format("WHERE LTRIM(CVE_DOC)='{0}' ", folio.Trim().Replace("'", "''"));

            return sql;
        }
    }
}
