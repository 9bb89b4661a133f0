/*
 * Reads documents from the FACTR table and their line items from PAR_FACTR, and builds
 * AltaFacturaRemisionSae objects for callers of IAltaFacturaRemisionSaeRepository. Each lookup
 * builds a SQL string in a getQuery helper, runs it through a new SqlConnectionDB whose query
 * method invokes a callback per row, and maps the header row with readRemision. Lookup by client
 * fills vendor, client and line items for every returned document, while lookup by folio fills
 * only the header plus vendor and client. Vendor, client and observation text come from other
 * repositories created on each call, so one client lookup triggers further queries per document
 * and per line item.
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
    public class SqlAltaFacturaRemisionSaeRepository : IAltaFacturaRemisionSaeRepository
    {
        public IEnumerable<AltaFacturaRemisionSae> getByClaveCliente(string claveCliente)
        {
            List<AltaFacturaRemisionSae> remisiones = new List<AltaFacturaRemisionSae>();
            string query = getQueryByCliente(claveCliente);
            SqlConnectionDB sqlDB = new SqlConnectionDB();
            // The callback runs once per matching document, and each run issues its own vendor,
            // client and partidas lookups, so a client with N open documents costs N partida
            // queries on top of the header query.
            sqlDB.query(query, (dataReader) =>
            {
                AltaFacturaRemisionSae altaRemision = new AltaFacturaRemisionSae();
                readRemision(altaRemision, dataReader);
                setDatosVendAndCliente(altaRemision);
                readPartidas(altaRemision);
                remisiones.Add(altaRemision);
            });
            return remisiones;
        }

        public AltaFacturaRemisionSae getByFolioDocumento(string folio)
        {
            // Partidas is not read on this path; the result carries only header fields plus vendor
            // and client.
            AltaFacturaRemisionSae altaFactura = getAltaCotizacionSae(folio);
            // Null means no FACTR row matched the folio, and the vendor and client lookups are
            // skipped.
            if (altaFactura != null)
            {
                setDatosVendAndCliente(altaFactura);
            }
            return altaFactura;
        }

        private void readPartidas(AltaFacturaRemisionSae altaRemision)
        {
            string query = getQueryPartidas(altaRemision.Folio);
            SqlConnectionDB sqlDB = new SqlConnectionDB();
            sqlDB.query(query, (dataReader) =>
            {
                var partida = new AltaFacturaRemisionSae_Partida();
                // Quantity comes from the PXS column here, while the FACTF line reader uses CANT.
                partida.Cantidad = MyHelpers.parseToFloat(dataReader, "PXS");
                partida.Producto = MyHelpers.parseToString(dataReader, "CVE_ART");
                partida.TipoProd = MyHelpers.parseToString(dataReader, "TIPO_PROD");
                partida.Unidad = MyHelpers.parseToString(dataReader, "UNI_VENTA");
                // EXIST comes from the LEFT JOINed INVE row and is NULL for a line whose article
                // has no inventory row.
                partida.Existencia = MyHelpers.parseToFloat(dataReader, "EXIST");
                partida.Descuento = MyHelpers.parseToFloat(dataReader, "DESC1");
                partida.Ieps = MyHelpers.parseToFloat(dataReader, "IMPU1");
                partida.Iva = MyHelpers.parseToFloat(dataReader, "IMPU4");
                partida.Comision = MyHelpers.parseToFloat(dataReader, "COMI");
                partida.PrecioUnitario = MyHelpers.parseToFloat(dataReader, "PREC");
                partida.Costo = MyHelpers.parseToFloat(dataReader, "COST");
                partida.NumPartida = MyHelpers.parseToInt(dataReader, "NUM_PAR");
                partida.NumeroAlmacen = MyHelpers.parseToInt(dataReader, "NUM_ALM");

                // A CVE_OBS of 0 or less, or one with no matching record, leaves Content as an
                // empty string.
                int idObservacion = MyHelpers.parseToInt(dataReader, "CVE_OBS");
                partida.Observacion.Content = getObservacion(idObservacion);

                altaRemision.Partidas.Add(partida);
            });
        }

        private string getObservacion(int idObservacion)
        {
            string observacion = "";
            // Ids of 0 or below skip the lookup entirely, e.g. CVE_OBS 0 returns "" without
            // creating a repository.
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

        private AltaFacturaRemisionSae getAltaCotizacionSae(string folio)
        {
            AltaFacturaRemisionSae altaRemision = null;
            string query = getQuery(folio);
            SqlConnectionDB sqlDB = new SqlConnectionDB();
            // TOP 1 limits the callback to at most one run; with no matching row altaRemision
            // stays null and is returned as null.
            sqlDB.query(query, (dataReader) =>
            {
                altaRemision = new AltaFacturaRemisionSae();
                this.readRemision(altaRemision, dataReader);
            });
            return altaRemision;
        }

        private void setDatosVendAndCliente(AltaFacturaRemisionSae altaRemision)
        {
            // Both lookups go by the claves just read from the header row, so readRemision must
            // run first.
            VEND vnd = getVendedor(altaRemision.ClaveVendedor);
            ClienteSae cliente = getCliente(altaRemision.ClaveCliente);
            altaRemision.setVendedor(vnd);
            altaRemision.setCliente(cliente);
        }

        private void readRemision(AltaFacturaRemisionSae altaRemision, IDataReader dataReader)
        {
            altaRemision.Folio = MyHelpers.parseToString(dataReader, "CVE_DOC");
            altaRemision.ClaveCliente = MyHelpers.parseToString(dataReader, "CVE_CLPV");
            altaRemision.ClaveVendedor = MyHelpers.parseToString(dataReader, "CVE_VEND");
            altaRemision.NumeroAlmacen = MyHelpers.parseToInt(dataReader, "NUM_ALMA");
            altaRemision.Condicion = MyHelpers.parseToString(dataReader, "CONDICION");
            altaRemision.SuPedido = MyHelpers.parseToString(dataReader, "CVE_PEDI");
            altaRemision.Fecha = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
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
            var tabla = FormatTableDatabase.getTableSae("FACTR");
            // The folio is trimmed and each single quote doubled to keep it inside the SQL
            // literal, e.g. " A'1" becomes A''1. It is compared with ltrim(CVE_DOC), so leading
            // spaces in stored folios do not block a match.
            string sql = String.Format("SELECT TOP 1 CVE_DOC,CVE_CLPV,CVE_VEND,CONDICION,FECHA_DOC FROM {0} " +
                "WHERE ltrim(CVE_DOC)='{1}'", tabla, cveDoc.Trim().Replace("'", "''"));
            return sql;
        }

        private string getQueryByCliente(string cveCliente)
        {
            var tabla = FormatTableDatabase.getTableSae("FACTR");
            string sql = "";
            sql += String.Format("SELECT CVE_DOC,CVE_CLPV,CVE_VEND,CONDICION,FECHA_DOC,CVE_PEDI FROM {0} ", tabla);
            // Rows with ENLAZADO 'T' or STATUS 'C' are left out; under SQL comparison rules a NULL
            // in either column also fails <> and drops the row.
            sql += String.Format("WHERE ENLAZADO <> 'T' AND STATUS<> 'C' AND ltrim(CVE_CLPV)='{0}'", cveCliente.Trim().Replace("'", "''"));
            return sql;
        }

        private string getQueryPartidas(string folio)
        {
            var tabla = FormatTableDatabase.getTableSae("PAR_FACTR");
            var tableInve = FormatTableDatabase.getTableSae("INVE");
            string sql = "";
            // Selects every line column plus EXIST from the inventory table, joined on CVE_ART;
            // the LEFT JOIN keeps lines whose article has no inventory row.
            sql += String.Format("SELECT {0}.*,EXIST FROM {1} ", tabla, tabla);
            sql += String.Format("LEFT JOIN {0} ON {1}.CVE_ART={2}.CVE_ART ", tableInve, tabla, tableInve);
            sql += String.Format("WHERE LTRIM(CVE_DOC)='{0}' ", folio.Trim().Replace("'", "''"));

            return sql;
        }
    }
}
