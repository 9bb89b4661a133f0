/*
 * Saves and cancels purchase orders and quotes through the service classes against the shared test
 * database, then reads the stored tables to check folios, totals, stock on order and notes. The
 * constructor seeds counter, folio and tax-scheme rows that every test needs. Articulo and the
 * Orden, Partida and Cotizacion builders create fixture data, and Num reads single numbers back.
 * Tests record counter values before acting and compare afterwards, so they do not depend on what
 * earlier tests left behind. Other tests cover a failed line rolling back the whole order,
 * refusing to cancel a linked order, and splitting an order into taxed and untaxed halves that are
 * saved in one transaction.
 */
using System;
using System.Collections.Generic;
using Model.Concrete;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class OrdenCompraTests
    {
        /// <summary>
        /// Prefix for the tables of the company database. Tables written without it, such as
        /// TIPO_ORDEN and HistorialRegistros, live in the default database of the connection.
        /// </summary>
        private const string S = "SAE70Empre01.dbo.";
        private readonly DatabaseFixture db;

        public OrdenCompraTests(DatabaseFixture db)
        {
            this.db = db;
            // xUnit builds a new instance for each test, so each seed inserts only when its row is
            // missing and keeps any counter value already reached.
            foreach (int id in new[] { 32, 44, 55, 57 })
                db.Exec("INSERT INTO " + S + "TBLCONTROL01 (ID_TABLA, ULT_CVE) SELECT @id, 0 WHERE NOT EXISTS (SELECT 1 FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=@id)", DatabaseFixture.P("@id", id));
            db.Exec("INSERT INTO " + S + "FOLIOSC01 (TIP_DOC, ULT_DOC) SELECT 'o', 0 WHERE NOT EXISTS (SELECT 1 FROM " + S + "FOLIOSC01 WHERE TIP_DOC='o')");
            // Scheme 82 carries a 16 rate in its fourth tax, the only one the order totals below
            // depend on.
            db.Exec("INSERT INTO " + S + "IMPU01 (CVE_ESQIMPU, IMPUESTO1, IMPUESTO2, IMPUESTO3, IMPUESTO4, IMP1APLICA, IMP2APLICA, IMP3APLICA, IMP4APLICA) SELECT 82, 0, 0, 0, 16, 6, 6, 6, 6 WHERE NOT EXISTS (SELECT 1 FROM " + S + "IMPU01 WHERE CVE_ESQIMPU=82)");
        }

        /// <summary>Article with 3 units already on order and public price 25.</summary>
        private void Articulo(string clave)
        {
            // Each article starts with 3 on order (COMP_X_REC). Saving adds the ordered quantity
            // to that figure, and cancelling or rolling back must bring it back to 3.
            db.Exec("INSERT INTO " + S + "INVE01 (CVE_ART, DESCR, EXIST, COMP_X_REC, COSTO_PROM, ULT_COSTO, TIPO_ELE, CVE_ESQIMPU) VALUES (@c, 'Articulo', 8, 3, 10, 10, 'P', 82)", DatabaseFixture.P("@c", clave));
            db.Exec("INSERT INTO " + S + "PRECIO_X_PROD01 (CVE_ART, CVE_PRECIO, PRECIO) VALUES (@c, 1, 25)", DatabaseFixture.P("@c", clave));
        }

        private static AltaOrdenCompraSae Orden(params AltaOrdenCompraSae_Partida[] partidas)
        {
            var orden = new AltaOrdenCompraSae { ReferenciaProveedor = "REF-9", EntregaA = "CEDIS", TipoOrden = "NORMAL", TipoPedido = "SEMANAL", ReferenciaPortal = "PORTAL-1" };
            orden.setProveedor(new Proveedor { Clave = "ORDPROV", Nombre = "Proveedor", Rfc = "XAXX010101000" });
            foreach (var p in partidas) orden.Partidas.Add(p);
            return orden;
        }

        /// <summary>
        /// Scheme 82 is the default, so only a test that passes another scheme reaches a scheme
        /// that does not exist.
        /// </summary>
        private static AltaOrdenCompraSae_Partida Partida(string producto, float cantidad, float costo, float iva, int esquema = 82)
        {
            return new AltaOrdenCompraSae_Partida { Producto = producto, Cantidad = cantidad, CostoPorUnidad = costo, Iva = iva, Esquema = esquema, UnidadMedida = "pz", TipoProducto = "P" };
        }

        private float Num(string sql, params object[] args)
        {
            var ps = new List<System.Data.SqlClient.SqlParameter>();
            // Arguments become @p0, @p1 … in order, so the SQL must name its parameters by
            // position.
            for (int i = 0; i < args.Length; i++) ps.Add(DatabaseFixture.P("@p" + i, args[i]));
            // A query that returns no row reads as 0.
            return Convert.ToSingle(db.Scalar(sql, ps.ToArray()) ?? 0f);
        }

        [Fact]
        public void OrderIsSavedAndCancelled()
        {
            Articulo("ORD-A");
            Articulo("ORD-B");
            // The folio counter and note counter are read first, so the expected values are
            // relative to them.
            float folio = Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='o'");
            float obs = Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=57");
            var linea = Partida("ORD-A", 12, 10, 16);
            linea.Observacion.Content = "urgente";
            var orden = Orden(linea, Partida("ORD-B", 5, 20, 0));
            orden.Observacion.Content = "entregar en rampa 2";

            OrdenCompraServices service = OrdenCompraServices.getInstance();
            Assert.True(service.save(orden, new Usuario { Name = "compras1" }), service.LOG_ERRORES);

            string cve = orden.Folio;
            // The document key is the folio padded to 20 characters; Trim recovers the number.
            Assert.Equal(20, cve.Length);
            Assert.Equal(folio + 1, float.Parse(cve.Trim()));
            Assert.Equal(folio + 1, Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='o'"));
            // Two notes are consumed: one for the header and one for line A. Line B has no note.
            Assert.Equal(obs + 2, Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=57"));
            var compo = db.Rows("SELECT * FROM " + S + "COMPO01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", cve))[0];
            Assert.Equal("o", compo["TIP_DOC"]);
            Assert.Equal("ORDPROV", compo["CVE_CLPV"]);
            Assert.Equal("E", compo["STATUS"]);
            Assert.Equal((int)folio + 1, Convert.ToInt32(compo["FOLIO"]));
            // Subtotal 12×10 + 5×20 = 220. Tax is 16% of line A only, 120×0.16 = 19.2, for a total
            // of 239.2.
            Assert.Equal(220f, Convert.ToSingle(compo["CAN_TOT"]), 2);
            Assert.Equal(19.2f, Convert.ToSingle(compo["IMP_TOT4"]), 2);
            Assert.Equal(239.2f, Convert.ToSingle(compo["IMPORTE"]), 2);
            Assert.Equal("entregar en rampa 2", db.Scalar("SELECT STR_OBS FROM " + S + "OBS_DOCC01 WHERE CVE_OBS=@p0", DatabaseFixture.P("@p0", compo["CVE_OBS"])));
            // One free-field row for the header and one per line.
            Assert.Equal(1f, Num("SELECT COUNT(*) FROM " + S + "COMPO_CLIB01 WHERE CLAVE_DOC=@p0", cve));
            Assert.Equal(2f, Num("SELECT COUNT(*) FROM " + S + "PAR_COMPO_CLIB01 WHERE CLAVE_DOC=@p0", cve));

            var partidas = db.Rows("SELECT * FROM " + S + "PAR_COMPO01 WHERE CVE_DOC=@p0 ORDER BY NUM_PAR", DatabaseFixture.P("@p0", cve));
            Assert.Equal(2, partidas.Count);
            Assert.Equal("ORD-A", partidas[0]["CVE_ART"]);
            Assert.Equal(12f, Convert.ToSingle(partidas[0]["PXR"]));
            // PREC stores the article's list price of 25, not the cost of 10 passed in.
            Assert.Equal(25f, Convert.ToSingle(partidas[0]["PREC"]));
            Assert.Equal(16f, Convert.ToSingle(partidas[0]["IMPU4"]));
            Assert.Equal("urgente", db.Scalar("SELECT STR_OBS FROM " + S + "OBS_DOCC01 WHERE CVE_OBS=@p0", DatabaseFixture.P("@p0", partidas[0]["CVE_OBS"])));
            Assert.Equal(2, Convert.ToInt32(partidas[1]["NUM_PAR"]));
            // The quantity on order grows by each line's quantity: 3+12 = 15 and 3+5 = 8.
            Assert.Equal(15f, Num("SELECT COMP_X_REC FROM " + S + "INVE01 WHERE CVE_ART='ORD-A'"));
            Assert.Equal(8f, Num("SELECT COMP_X_REC FROM " + S + "INVE01 WHERE CVE_ART='ORD-B'"));

            var tipo = db.Rows("SELECT * FROM TIPO_ORDEN WHERE ORDEN_SAE=@p0", DatabaseFixture.P("@p0", cve))[0];
            Assert.Equal("compras1", tipo["USUARIO"]);
            Assert.Equal("NORMAL", tipo["TIPO_ORDEN"]);
            Assert.Equal("PENDIENTE", tipo["ESTATUS"]);
            // The save also records the user's action in the history table under type 2.
            Assert.Equal(1f, Num("SELECT COUNT(*) FROM HistorialRegistros WHERE Folio=@p0 AND Tipo=2 AND Usuario='compras1'", cve));

            // Cancelling sets status C, stamps FECHA_CANCELA, marks TIPO_ORDEN as CANCELADA and
            // takes the ordered quantities back off COMP_X_REC.
            Assert.True(service.cancel(orden), service.LOG_ERRORES);
            compo = db.Rows("SELECT * FROM " + S + "COMPO01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", cve))[0];
            Assert.Equal("C", compo["STATUS"]);
            Assert.NotEqual(DBNull.Value, compo["FECHA_CANCELA"]);
            Assert.Equal("CANCELADA", db.Scalar("SELECT ESTATUS FROM TIPO_ORDEN WHERE ORDEN_SAE=@p0", DatabaseFixture.P("@p0", cve)));
            Assert.Equal(3f, Num("SELECT COMP_X_REC FROM " + S + "INVE01 WHERE CVE_ART='ORD-A'"));
            Assert.Equal(3f, Num("SELECT COMP_X_REC FROM " + S + "INVE01 WHERE CVE_ART='ORD-B'"));

            // A cancelled order cannot be cancelled again.
            Assert.False(service.cancel(orden));
            Assert.Contains("cancelado", service.LOG_ERRORES);
        }

        [Fact]
        public void FailingLineRollsBackTheWholeOrder()
        {
            Articulo("ORD-C");
            float folio = Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='o'");
            OrdenCompraServices service = OrdenCompraServices.getInstance();
            // Unknown product on the second line, then a tax scheme that does not exist.
            foreach (var mala in new[] { Partida("ORD-NOEXISTE", 1, 5, 16), Partida("ORD-C", 1, 5, 16, 9999) })
            {
                var orden = Orden(Partida("ORD-C", 4, 10, 16), mala);
                orden.Observacion.Content = "no debe quedar";
                Assert.False(service.save(orden, new Usuario { Name = "compras1" }));
                Assert.NotEqual("", service.LOG_ERRORES);
                // The folio counter, the header, the lines, the note and the stock figure must all
                // be unchanged, so the folio increment belongs to the same rollback.
                Assert.Equal(folio, Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='o'"));
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "COMPO01 WHERE CVE_DOC=@p0", orden.Folio));
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "PAR_COMPO01 WHERE CVE_DOC=@p0", orden.Folio));
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "OBS_DOCC01 WHERE STR_OBS='no debe quedar'"));
                // Without the rollback, line ORD-C would have left 3+4 = 7 on order.
                Assert.Equal(3f, Num("SELECT COMP_X_REC FROM " + S + "INVE01 WHERE CVE_ART='ORD-C'"));
            }
        }

        [Fact]
        public void LinkedOrderIsNotCancelled()
        {
            Articulo("ORD-D");
            // The linked order is written straight into the table, with the same 20-character
            // padded key that the service uses.
            db.Exec("INSERT INTO " + S + "COMPO01 (TIP_DOC, CVE_DOC, STATUS, ENLAZADO) VALUES ('o', '          ORDT000001', 'T', 'T')");
            var orden = Orden(Partida("ORD-D", 2, 10, 16));
            orden.Folio = "          ORDT000001";
            OrdenCompraServices service = OrdenCompraServices.getInstance();
            Assert.False(service.cancel(orden));
            Assert.Contains("enlazado", service.LOG_ERRORES);
            // The refused cancel leaves the status and the stock on order untouched.
            Assert.Equal("T", db.Scalar("SELECT STATUS FROM " + S + "COMPO01 WHERE CVE_DOC='          ORDT000001'"));
            Assert.Equal(3f, Num("SELECT COMP_X_REC FROM " + S + "INVE01 WHERE CVE_ART='ORD-D'"));
        }

        private static AltaCotizacionSae Cotizacion(params AltaCotizacionSae_Partida[] partidas)
        {
            var cotizacion = new AltaCotizacionSae { ClaveVendedor = "V1", SuPedido = "PED-7", Condicion = "CONTADO" };
            // The client key is left-padded to 10 characters, as stored in CLIE01.
            cotizacion.setCliente(new ClienteSae { CLAVE = "   COTCLI1", NOMBRE = "Abarrotes Luna", RFC = "LUAA800101AAA", CALLE = "Calle 60", NUMEXT = "12", COLONIA = "Centro", CODIGO = "97000", LOCALIDAD = "Merida", MUNICIPIO = "Merida", ESTADO = "Yucatan", PAIS = "Mexico" });
            foreach (var p in partidas) cotizacion.Partidas.Add(p);
            return cotizacion;
        }

        [Fact]
        public void QuoteIsSaved()
        {
            // Quotes use their own counters and the C/STAND. folio series, so this test seeds
            // those itself.
            foreach (int id in new[] { 56, 58, 62 })
                db.Exec("INSERT INTO " + S + "TBLCONTROL01 (ID_TABLA, ULT_CVE) SELECT @id, 0 WHERE NOT EXISTS (SELECT 1 FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=@id)", DatabaseFixture.P("@id", id));
            db.Exec("INSERT INTO " + S + "FOLIOSF01 (TIP_DOC, SERIE, ULT_DOC) SELECT 'C', 'STAND.', 0 WHERE NOT EXISTS (SELECT 1 FROM " + S + "FOLIOSF01 WHERE TIP_DOC='C' AND SERIE='STAND.')");
            db.Exec("INSERT INTO " + S + "CLIE01 (CLAVE, NOMBRE, RFC) VALUES ('   COTCLI1', 'Abarrotes Luna', 'LUAA800101AAA')");
            float folio = Num("SELECT ULT_DOC FROM " + S + "FOLIOSF01 WHERE TIP_DOC='C' AND SERIE='STAND.'");
            float obs = Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=56");
            float mostrador = Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=58");
            float bita = Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=62");
            var linea = new AltaCotizacionSae_Partida { NumPartida = 1, Producto = "COT-A", Cantidad = 4, PrecioUnitario = 12.5f, Costo = 9, Iva = 16, Unidad = "pz", TipoProd = "P" };
            linea.Observacion.Content = "color rojo";
            var cotizacion = Cotizacion(linea, new AltaCotizacionSae_Partida { NumPartida = 2, Producto = "COT-B", Cantidad = 2, PrecioUnitario = 10, Costo = 7, Unidad = "pz", TipoProd = "P" });
            cotizacion.Observacion.Content = "vigencia 15 dias";

            CotizacionServices service = CotizacionServices.getInstance();
            Assert.True(service.save(cotizacion, new Usuario { Id = 7, Name = "ventas1" }), service.LOG_ERRORES);

            string cve = cotizacion.Folio;
            Assert.Equal(folio + 1, float.Parse(cve.Trim()));
            Assert.Equal(folio + 1, Num("SELECT ULT_DOC FROM " + S + "FOLIOSF01 WHERE TIP_DOC='C' AND SERIE='STAND.'"));
            Assert.Equal(obs + 2, Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=56"));
            var factc = db.Rows("SELECT * FROM " + S + "FACTC01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", cve))[0];
            Assert.Equal("C", factc["TIP_DOC"]);
            Assert.Equal("   COTCLI1", factc["CVE_CLPV"]);
            Assert.Equal("E", factc["STATUS"]);
            Assert.Equal("PED-7", factc["CVE_PEDI"]);
            // Subtotal 4×12.5 + 2×10 = 70. Tax is 16% of line A only, 50×0.16 = 8, for a total of
            // 78.
            Assert.Equal(70f, Convert.ToSingle(factc["CAN_TOT"]), 2);
            Assert.Equal(78f, Convert.ToSingle(factc["IMPORTE"]), 2);
            // One customer-data row and one log row are each taken from their counters, which rise
            // by exactly one.
            Assert.Equal((int)mostrador + 1, Convert.ToInt32(factc["DAT_MOSTR"]));
            Assert.Equal((int)bita + 1, Convert.ToInt32(factc["CVE_BITA"]));
            Assert.Equal("vigencia 15 dias", db.Scalar("SELECT STR_OBS FROM " + S + "OBS_DOCF01 WHERE CVE_OBS=@p0", DatabaseFixture.P("@p0", factc["CVE_OBS"])));
            Assert.Equal(mostrador + 1, Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=58"));
            Assert.Equal(bita + 1, Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=62"));

            // The customer's name, town (LOCALIDAD stored as POB) and RFC are copied into the
            // quote's own customer-data row.
            var infcli = db.Rows("SELECT * FROM " + S + "INFCLI01 WHERE CVE_INFO=@p0", DatabaseFixture.P("@p0", factc["DAT_MOSTR"]))[0];
            Assert.Equal("Abarrotes Luna", infcli["NOMBRE"]);
            Assert.Equal("Merida", infcli["POB"]);
            Assert.Equal("LUAA800101AAA", infcli["RFC"]);
            var log = db.Rows("SELECT * FROM " + S + "BITA01 WHERE CVE_BITA=@p0", DatabaseFixture.P("@p0", factc["CVE_BITA"]))[0];
            Assert.Equal("   COTCLI1", log["CVE_CLIE"]);
            // The activity key is kept right-aligned in a fixed width, and the log text names the
            // quote folio.
            Assert.Equal("    5", log["CVE_ACTIVIDAD"]);
            Assert.Equal("ventas1", log["NOM_USUARIO"]);
            Assert.Contains(cve, (string)log["OBSERVACIONES"]);

            var partidas = db.Rows("SELECT * FROM " + S + "PAR_FACTC01 WHERE CVE_DOC=@p0 ORDER BY NUM_PAR", DatabaseFixture.P("@p0", cve));
            Assert.Equal(2, partidas.Count);
            Assert.Equal("COT-A", partidas[0]["CVE_ART"]);
            Assert.Equal(4f, Convert.ToSingle(partidas[0]["PXS"]));
            Assert.Equal(8f, Convert.ToSingle(partidas[0]["TOTIMP4"]), 2);
            Assert.Equal("color rojo", db.Scalar("SELECT STR_OBS FROM " + S + "OBS_DOCF01 WHERE CVE_OBS=@p0", DatabaseFixture.P("@p0", partidas[0]["CVE_OBS"])));

            // The quote is listed as pending for its customer, with its lines.
            var leida = Assert.Single(new SqlAltaCotizacionSaeRepository().getByClaveCliente("COTCLI1"));
            Assert.Equal(cve, leida.Folio);
            Assert.Equal("Abarrotes Luna", leida.NombreCliente);
            Assert.Equal("PED-7", leida.SuPedido);
            Assert.Equal(2, leida.Partidas.Count);
            FACTC listada = System.Linq.Enumerable.Single(new Model.ConcreteSae7.SqlFACTCRepository().getAllEstatus(), f => f.CVE_DOC == cve);
            Assert.Equal("   COTCLI1", listada.CVE_CLPV);
            Assert.Equal("PED-7", listada.CVE_PEDI);

            // A quote with no lines is refused before any folio is taken.
            Assert.False(service.save(Cotizacion(), null));
            Assert.Contains("No existen partidas", service.LOG_ERRORES);
            Assert.Equal(folio + 1, Num("SELECT ULT_DOC FROM " + S + "FOLIOSF01 WHERE TIP_DOC='C' AND SERIE='STAND.'"));
        }

        [Fact]
        public void SplitSeparatesTaxedAndUntaxedLines()
        {
            var conIva = Partida("ORD-E", 2, 10, 16);
            var sinIva = Partida("ORD-F", 3, 5, 0);
            var orden = Orden(conIva, sinIva, Partida("ORD-G", 1, 8, 16));
            orden.Folio = "ORIGINAL";
            AltaOrdenCompraSae ordenConIva = null, ordenSinIva = null;

            new DivisorOrdenCompra().split(orden, ref ordenConIva, ref ordenSinIva);

            // Taxed lines keep their original order; the one untaxed line is the same object, not
            // a copy.
            Assert.Equal(new[] { "ORD-E", "ORD-G" }, new[] { ordenConIva.Partidas[0].Producto, ordenConIva.Partidas[1].Producto });
            Assert.Same(sinIva, Assert.Single(ordenSinIva.Partidas));
            Assert.Equal("ORDPROV", ordenSinIva.ClaveProveedor);
            // The header data and the folio are copied to the halves, and the source order keeps
            // all three lines.
            Assert.Equal("ORIGINAL", ordenConIva.Folio);
            Assert.Equal(3, orden.Partidas.Count);
            // (2×10 + 1×8) × 0.16 = 4.48; the untaxed half carries no tax.
            Assert.Equal(4.48f, ordenConIva.TotalIva, 2);
            Assert.Equal(0f, ordenSinIva.TotalIva);

            // With no untaxed line, the untaxed side keeps what it held.
            AltaOrdenCompraSae previa = new AltaOrdenCompraSae();
            // When there is no untaxed line, split leaves the untaxed reference as it was and does
            // not set it to null or to an empty order.
            ordenSinIva = previa;
            new DivisorOrdenCompra().split(Orden(Partida("ORD-E", 1, 10, 16)), ref ordenConIva, ref ordenSinIva);
            Assert.Same(previa, ordenSinIva);
            Assert.Single(ordenConIva.Partidas);

            // Lines built from a product or a stored line come out assigned.
            orden.addPartida(new ProductoOrdenCompra { Clave = "ORD-J", Cantidad = 1 });
            Assert.True(orden.Partidas[3].IsAssigned);
            Assert.True(AltaOrdenCompraSae_Partida.FromPartidaCOMPO(new PAR_COMPO { CVE_ART = "ORD-J", CANT = 1 }).IsAssigned);
        }

        [Fact]
        public void SplitOrderIsSavedInOneTransaction()
        {
            Articulo("ORD-H");
            Articulo("ORD-I");
            AltaOrdenCompraSae conIva = null, sinIva = null;
            new DivisorOrdenCompra().split(Orden(Partida("ORD-H", 2, 10, 16), Partida("ORD-I", 3, 5, 0)), ref conIva, ref sinIva);
            float folio = Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='o'");
            OrdenCompraServices service = OrdenCompraServices.getInstance();
            var usuario = new Usuario { Name = "compras1" };

            // Both halves are dropped together ...
            Assert.True(service.save(conIva, usuario, false));
            Assert.True(service.save(sinIva, usuario, false));
            // finalize(false) discards both halves: no folio is used, no header remains and the
            // stock on order is back to 3.
            service.finalize(false);
            Assert.Equal(folio, Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='o'"));
            Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "COMPO01 WHERE CVE_DOC IN (@p0, @p1)", conIva.Folio, sinIva.Folio));
            Assert.Equal(3f, Num("SELECT COMP_X_REC FROM " + S + "INVE01 WHERE CVE_ART='ORD-H'"));

            // ... or kept together, each under its own folio.
            Assert.True(service.save(conIva, usuario, false));
            Assert.True(service.save(sinIva, usuario, false));
            // finalize(true) commits both halves, using two folios in a row.
            service.finalize(true);
            Assert.Equal(folio + 2, Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='o'"));
            Assert.Equal("ORD-H", db.Scalar("SELECT CVE_ART FROM " + S + "PAR_COMPO01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", conIva.Folio)));
            Assert.Equal("ORD-I", db.Scalar("SELECT CVE_ART FROM " + S + "PAR_COMPO01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", sinIva.Folio)));
            Assert.Equal(0f, Num("SELECT IMP_TOT4 FROM " + S + "COMPO01 WHERE CVE_DOC=@p0", sinIva.Folio));
            // Only the taxed half carries tax: 2×10×0.16 = 3.2.
            Assert.Equal(3.2f, Num("SELECT IMP_TOT4 FROM " + S + "COMPO01 WHERE CVE_DOC=@p0", conIva.Folio), 2);
        }
    }
}
