/*
 * Integration tests of remissions against the shared test database. Each test seeds its rows with
 * Catalogo and builds an in-memory remission with Remision and Partida. It then runs
 * FacturaRemisionServices save or cancel and reads the tables directly to check stock, folios,
 * kardex movements, observations and control counters. Failure cases compare values read before
 * and after the call (last folio, the counters string, stock) to show that nothing was kept. Other
 * tests cover the remission list, the daily history flag and the XML written from a template.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Model.Concrete;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Uses the DatabaseFixture of the "db" collection; xUnit runs the tests of one collection one
    /// after another, which matters because these tests change shared rows such as datos_empresa.
    /// </summary>
    [Collection("db")]
    public class RemisionTests
    {
        /// <summary>
        /// Database and schema prefix for the Sae tables, while unprefixed names such as
        /// HistorialMinve resolve in the connection's own database.
        /// </summary>
        private const string Sae = DatabaseFixture.Sae + ".dbo.";
        private readonly DatabaseFixture db;

        public RemisionTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void RemissionIsSavedAndCancelled()
        {
            // Stock starts at 10; the product line takes 4, and the second line has type "S" and
            // is expected not to move stock.
            Catalogo("REM-A1", 10f);
            AltaFacturaRemisionSae remision = Remision(Partida("REM-A1", 4f, 25f, "sin azucar"), Partida("REM-SERV", 1f, 50f, "", "S"));
            remision.SuPedido = "PED-9";
            var user = new Usuario { Id = 7, Name = "cajero" };
            // Read before saving because the folio series persists across tests, so only a step of
            // one is checked.
            int folioAntes = UltimoFolio();

            FacturaRemisionServices service = FacturaRemisionServices.getInstance();
            Assert.True(service.save(remision, user), service.LOG_ERRORES);

            string folio = remision.Folio;
            // The new folio is the last one plus one, right-aligned in 20 characters; for example
            // 12 becomes eighteen spaces followed by "12".
            Assert.Equal((folioAntes + 1).ToString().PadLeft(20), folio);
            Assert.Equal(folioAntes + 1, UltimoFolio());
            // 10 − 4 = 6; the service line leaves stock alone.
            Assert.Equal(6f, Exist("REM-A1"));
            var header = Rows("FACTR01", "CVE_DOC", folio).Single();
            Assert.Equal("E", header["STATUS"]);
            Assert.Equal("REMC1", header["CVE_CLPV"]);
            Assert.Equal("PED-9", new Model.ConcreteSae7.SqlFACTRRepository().getAllEstatus().Single(f => f.CVE_DOC == folio).CVE_PEDI);
            // CAN_TOT is the total before tax, 4 × 25 + 1 × 50 = 150, and IMPORTE adds IVA 16%, so
            // 150 × 1.16 = 174.
            Assert.Equal(150.0, Convert.ToDouble(header["CAN_TOT"]), 2);
            Assert.Equal(174.0, Convert.ToDouble(header["IMPORTE"]), 2);
            var lineas = Rows("PAR_FACTR01", "CVE_DOC", folio).OrderBy(r => Convert.ToInt32(r["NUM_PAR"])).ToList();
            Assert.Equal(new[] { "REM-A1", "REM-SERV" }, lineas.Select(r => r["CVE_ART"].ToString()));
            Assert.Equal("sin azucar", db.Scalar("SELECT STR_OBS FROM " + Sae + "OBS_DOCF01 WHERE CVE_OBS=@o", DatabaseFixture.P("@o", lineas[0]["CVE_OBS"])));
            // The service line gets no kardex movement, so its NUM_MOV stays 0.
            Assert.Equal(0L, Convert.ToInt64(lineas[1]["NUM_MOV"]));
            // Exactly one kardex row: the sale of the product line, with concept 51, sign −1 and
            // the stock left after it, 6.
            var kardex = Rows("MINVE01", "REFER", folio).Single();
            Assert.Equal(51L, Convert.ToInt64(kardex["CVE_CPTO"]));
            Assert.Equal(-1L, Convert.ToInt64(kardex["SIGNO"]));
            Assert.Equal(6.0, Convert.ToDouble(kardex["EXISTENCIA"]));
            Assert.Equal(lineas[0]["NUM_MOV"].ToString(), kardex["NUM_MOV"].ToString());
            // The log row is found through the header's CVE_BITA, and its activity code is stored
            // right-aligned in five characters.
            var bita = Rows("BITA01", "CVE_BITA", header["CVE_BITA"]).Single();
            Assert.Equal("    3", bita["CVE_ACTIVIDAD"]);
            Assert.Equal("cajero", bita["NOM_USUARIO"]);
            // One row in the history table that lives outside the Sae database.
            Assert.Single(db.Rows("SELECT * FROM HistorialMinve WHERE REFER=@r", DatabaseFixture.P("@r", folio)));

            Assert.True(service.cancel(remision, user), service.LOG_ERRORES);

            Assert.Equal(10f, Exist("REM-A1"));
            Assert.Equal("C", Rows("FACTR01", "CVE_DOC", folio).Single()["STATUS"]);
            // Cancelling adds a concept 4 movement with sign +1, linked through MOV_ENLAZADO to
            // the sale movement, which brings stock back to 10.
            var devolucion = Rows("MINVE01", "REFER", folio).Single(r => Convert.ToInt64(r["CVE_CPTO"]) == 4);
            Assert.Equal(1L, Convert.ToInt64(devolucion["SIGNO"]));
            Assert.Equal(kardex["NUM_MOV"].ToString(), devolucion["MOV_ENLAZADO"].ToString());
            Assert.Equal(10.0, Convert.ToDouble(devolucion["EXISTENCIA"]));
        }

        [Fact]
        public void OpenRemissionsOfCustomerAreReadWithTheirLines()
        {
            Catalogo("REM-F1", 10f);
            // With multi-warehouse on, warehouse 1 holds 7 of the 10.
            db.Exec("INSERT INTO " + Sae + "MULT01 (CVE_ART, CVE_ALM, STATUS, EXIST) VALUES ('REM-F1', 1, 'A', 7)");
            // Turned on for this test only; the finally block switches it back so the other tests
            // in the collection see a single stock.
            db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 1");
            try
            {
                FacturaRemisionServices service = FacturaRemisionServices.getInstance();
                AltaFacturaRemisionSae remision = Remision(Partida("REM-F1", 4f, 25f, "sin azucar"), Partida("REM-SERV", 1f, 50f, "", "S"));
                var user = new Usuario { Id = 7, Name = "cajero" };
                Assert.True(service.save(remision, user), service.LOG_ERRORES);
                // Warehouse 1 goes from 7 to 3, while INVE01 drops from 10 to 6.
                Assert.Equal(3f, MultExist("REM-F1"));

                var repository = new SqlAltaFacturaRemisionSaeRepository();
                // Read back through the customer query, matched on the folio just saved.
                AltaFacturaRemisionSae leida = repository.getByClaveCliente("REMC1").Single(r => r.Folio == remision.Folio);
                Assert.Equal("Cliente remision", leida.NombreCliente);
                var partidas = leida.Partidas.Cast<AltaFacturaRemisionSae_Partida>().OrderBy(p => p.NumPartida).ToList();
                Assert.Equal(new[] { "REM-F1", "REM-SERV" }, partidas.Select(p => p.Producto));
                Assert.Equal(4f, partidas[0].Cantidad);
                // Existencia reads as 6, the INVE01 total after the sale, not the warehouse's 3.
                Assert.Equal(6f, partidas[0].Existencia);
                Assert.Equal("sin azucar", partidas[0].Observacion.Content);

                // What is read back is what the front end cancels; a cancelled remission is no longer listed.
                Assert.True(service.cancel(leida, user), service.LOG_ERRORES);
                Assert.Equal(10f, Exist("REM-F1"));
                // Cancelling restores both the total and the warehouse row.
                Assert.Equal(7f, MultExist("REM-F1"));
                Assert.DoesNotContain(repository.getByClaveCliente("REMC1"), r => r.Folio == remision.Folio);
            }
            finally
            {
                db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 0");
            }
        }

        [Fact]
        public void FailedSaveKeepsNothing()
        {
            Catalogo("REM-B1", 2f);
            FacturaRemisionServices service = FacturaRemisionServices.getInstance();
            // Both values are read before the failing saves, because afterwards the folio and the
            // counters must be unchanged, which shows their increments were undone too.
            int folio = UltimoFolio();
            string contadores = Contadores();

            // A remission with no lines and no user is refused, with a message in LOG_ERRORES.
            Assert.False(service.save(Remision(), null));
            Assert.Contains("No existen partidas", service.LOG_ERRORES);

            // A line larger than the stock aborts the whole remission, lines written before it included.
            Catalogo("REM-B2", 5f);
            // The first line (1 of 5) fits, but the second asks for 3 of 2, which would leave
            // stock at −1.
            Assert.False(service.save(Remision(Partida("REM-B2", 1f, 10f, "primera"), Partida("REM-B1", 3f, 10f)), null));
            Assert.Contains("negativo", service.LOG_ERRORES);
            // Stock, folio, counters, lines, kardex, inventory history and the first line's
            // observation must all be as they were before the call.
            Assert.Equal(2f, Exist("REM-B1"));
            Assert.Equal(5f, Exist("REM-B2"));
            Assert.Equal(folio, UltimoFolio());
            Assert.Equal(contadores, Contadores());
            Assert.Empty(db.Rows("SELECT * FROM " + Sae + "PAR_FACTR01 WHERE CVE_ART IN ('REM-B1','REM-B2')"));
            Assert.Empty(db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE CVE_ART IN ('REM-B1','REM-B2')"));
            Assert.Empty(db.Rows("SELECT * FROM HistorialInve WHERE CVE_ART IN ('REM-B1','REM-B2')"));
            Assert.Empty(db.Rows("SELECT * FROM " + Sae + "OBS_DOCF01 WHERE STR_OBS='primera'"));
        }

        [Fact]
        public void CancelIsRefusedAndRolledBack()
        {
            Catalogo("REM-C1", 10f);
            FacturaRemisionServices service = FacturaRemisionServices.getInstance();
            // Saving 3 of 10 leaves 7.
            AltaFacturaRemisionSae remision = Remision(Partida("REM-C1", 3f, 20f));
            var user = new Usuario { Id = 7, Name = "cajero" };
            Assert.True(service.save(remision, user), service.LOG_ERRORES);

            // A line whose sale movement cannot be found (price changed) undoes the whole cancellation.
            ((AltaFacturaRemisionSae_Partida)remision.Partidas[0]).PrecioUnitario = 21f;
            // Read after the save, so only changes made by the failed cancel would show.
            string contadores = Contadores();
            Assert.False(service.cancel(remision, user));
            Assert.Contains("Problema Tipo K", service.LOG_ERRORES);
            // The status stays "E" and stock stays at 7, so nothing of the partial cancel is kept.
            Assert.Equal("E", Rows("FACTR01", "CVE_DOC", remision.Folio).Single()["STATUS"]);
            Assert.Equal(7f, Exist("REM-C1"));
            Assert.Equal(contadores, Contadores());

            ((AltaFacturaRemisionSae_Partida)remision.Partidas[0]).PrecioUnitario = 20f;
            // Once the saved price is restored, the same object cancels and stock returns to 10.
            Assert.True(service.cancel(remision, user), service.LOG_ERRORES);
            Assert.Equal(10f, Exist("REM-C1"));

            // A cancelled remission cannot be cancelled again.
            contadores = Contadores();
            Assert.False(service.cancel(remision, user));
            Assert.Contains("cancelado previamente", service.LOG_ERRORES);
            Assert.Equal(10f, Exist("REM-C1"));
            Assert.Equal(contadores, Contadores());
        }

        [Fact]
        public void RemissionListShowsSavedHeaders()
        {
            // Called for the customer REMC1 that the header names, along with the tax and counter
            // rows.
            Catalogo("REM-D1", 1f);
            // The seller is recreated so its name can be checked in the list.
            db.Exec("DELETE FROM " + Sae + "VEND01 WHERE CVE_VEND='REMV1'");
            db.Exec("INSERT INTO " + Sae + "VEND01 (CVE_VEND, STATUS, NOMBRE) VALUES ('REMV1', 'A', 'Vendedor remision')");
            // Written directly through SqlRemisionRepository, without the service; CanTotal and
            // Importe carry three decimals so the rounding in the list can be checked.
            var header = new RemisionHeader
            {
                TipoDoc = "R", CveDoc = "900101", CvClpv = "REMC1", Status = "E", CveVend = "REMV1", CvePedi = "PED-7",
                FechaDoc = new DateTime(2031, 3, 4), FechaEnt = new DateTime(2031, 3, 4), FechaVen = new DateTime(2031, 3, 4),
                CanTotal = 115.456f, ImpTot4 = 18.47f, Condicion = "CREDITO", NumAlma = 1, ActCxc = "S", ActCoi = "N", Enlazado = "O", TipDocE = "O",
                NumMoneda = 1, TipCamb = 1, NumPagos = 1, FechaElab = new DateTime(2031, 3, 4, 10, 30, 0), Rfc = "XAXX010101000", Escfd = "N",
                Serie = "", AutoAnio = "", Contado = "N", Bloq = "N", FormaEnvio = "I", Importe = 133.926f, MetodoPago = "", NumCtaPago = ""
            };

            Assert.True(new SqlRemisionRepository().save(header));

            // The list is keyed by CVE_DOC, which is stored right-aligned in 20 characters like
            // the service's folios.
            Remision remision = new SqlRemisionRepository().getRemisiones().Single(r => r.Clave == "900101".PadLeft(20));
            // Status "E" is listed as "Emitida".
            Assert.Equal("Emitida", remision.Estatus);
            Assert.Equal("Cliente remision", remision.NombreCliente);
            Assert.Equal("Vendedor remision", remision.NombreVendedor);
            Assert.Equal("PED-7", remision.SuPedido);
            // Compared to two places: 115.456 gives 115.46 and 133.926 gives 133.93.
            Assert.Equal(115.46f, remision.Subtotal, 2);
            Assert.Equal(133.93f, remision.Importe, 2);
            // The expected value has no time of day, while FechaElab was set at 10:30.
            Assert.Equal(new DateTime(2031, 3, 4), remision.FechaElaboracion);
        }

        [Fact]
        public void DailyHistoryIsSavedOncePerDate()
        {
            var repository = new SqlHistorialRemisionesRepository();
            // A day with no history row yet, so isSave is false before the save.
            DateTime dia = new DateTime(2031, 7, 14);
            Assert.False(repository.isSave(dia));
            Assert.True(repository.save(new RegistroHistorialRemisiones { Fecha = dia }));
            Assert.True(repository.isSave(dia));
            // The flag is kept per date, so the following day is still unsaved.
            Assert.False(repository.isSave(dia.AddDays(1)));
        }

        [Fact]
        public void RemissionXmlIsWrittenFromTheTemplate()
        {
            Catalogo("REM-E1", 10f);
            FacturaRemisionServices service = FacturaRemisionServices.getInstance();
            AltaFacturaRemisionSae remision = Remision(Partida("REM-E1", 2f, 12.5f, "fragil"));
            ((AltaFacturaRemisionSae_Partida)remision.Partidas[0]).TotalDescuento = 2.5f;
            remision.Observacion.Content = "entregar temprano";
            Assert.True(service.save(remision, null), service.LOG_ERRORES);

            // Kept so the finally block can restore this static setting for other tests.
            string path = AppConfig.PathXmlRemision;
            string template = Path.Combine(db.DataDir, "rem-base.xml");
            string salida = Path.Combine(db.DataDir, "rem-salida.xml");
            // A minimal template whose two PARAMS elements carry empty CHANGE_LOG attributes for
            // Build to fill.
            File.WriteAllText(template, "<DATAPACKET Version=\"2.0\"><METADATA><PARAMS CHANGE_LOG=\"\"/><FIELDS/><PARAMS CHANGE_LOG=\"\"/></METADATA></DATAPACKET>");
            try
            {
                AppConfig.PathXmlRemision = template;
                // The XML is built from the saved remission as read by its folio, not from the
                // in-memory object.
                XmlCompra compra = new SqlXmlCompraRepository().getCompraBy(remision.Folio);
                Assert.True(new XmlBaseRemision().Build(compra, salida));

                var xml = new XmlDocument();
                xml.Load(salida);
                XmlNodeList parametros = xml.GetElementsByTagName("PARAMS");
                Assert.Equal("1 0 4", parametros[0].Attributes["CHANGE_LOG"].Value);
                Assert.Equal("1 0 4 1 1 64", parametros[1].Attributes["CHANGE_LOG"].Value);
                // Build adds ROWDATA/ROW under the root with the header fields as attributes, and
                // each line as dtfield/ROWdtfield under that row.
                var row = (XmlElement)xml.SelectSingleNode("/DATAPACKET/ROWDATA/ROW");
                // SU_REFER carries the folio without its padding.
                Assert.Equal(remision.Folio.Trim(), row.GetAttribute("SU_REFER"));
                Assert.Equal("COMP", row.GetAttribute("MODULO"));
                Assert.Equal("2.5", row.GetAttribute("DES_TOT"));
                Assert.Equal("0", row.GetAttribute("DES_FIN"));
                Assert.Equal("entregar temprano", row.GetAttribute("STR_OBS"));
                var linea = (XmlElement)row.SelectSingleNode("dtfield/ROWdtfield");
                Assert.Equal("REM-E1", linea.GetAttribute("CVE_ART"));
                Assert.Equal("2", linea.GetAttribute("CANT"));
                Assert.Equal("12.5", linea.GetAttribute("PREC"));
                Assert.Equal("fragil", linea.GetAttribute("STR_OBS"));

                // Without the template nothing is written.
                AppConfig.PathXmlRemision = Path.Combine(db.DataDir, "no-existe.xml");
                Assert.False(new XmlBaseRemision().Build(compra, Path.Combine(db.DataDir, "rem-otra.xml")));
                Assert.False(File.Exists(Path.Combine(db.DataDir, "rem-otra.xml")));
            }
            finally
            {
                // Restored even when an assertion fails, because AppConfig is static and shared.
                AppConfig.PathXmlRemision = path;
            }
        }

        /// <summary>
        /// The table and column are placed into the SQL text, so they must be literal names; only
        /// the value is a parameter.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> Rows(string table, string column, object value)
        {
            return db.Rows(string.Format("SELECT * FROM {0}{1} WHERE {2}=@v", Sae, table, column), DatabaseFixture.P("@v", value));
        }

        /// <summary>
        /// Total stock of an article in INVE01.
        /// </summary>
        private float Exist(string clave)
        {
            return Convert.ToSingle(db.Scalar("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART=@c", DatabaseFixture.P("@c", clave)));
        }

        /// <summary>
        /// Stock of the article in warehouse 1 only, read from MULT01.
        /// </summary>
        private float MultExist(string clave)
        {
            return Convert.ToSingle(db.Scalar("SELECT EXIST FROM " + Sae + "MULT01 WHERE CVE_ART=@c AND CVE_ALM=1", DatabaseFixture.P("@c", clave)));
        }

        /// <summary>
        /// Last number used by the "STAND." series of type "R" documents.
        /// </summary>
        private int UltimoFolio()
        {
            return Convert.ToInt32(db.Scalar("SELECT ULT_DOC FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC='R' AND SERIE='STAND.'"));
        }

        /// <summary>
        /// All counter rows joined as one "id=value" string ordered by id, so two readings are
        /// equal only if no counter moved.
        /// </summary>
        private string Contadores()
        {
            return string.Join(",", db.Rows("SELECT ID_TABLA, ULT_CVE FROM " + Sae + "TBLCONTROL01 ORDER BY ID_TABLA").Select(r => r["ID_TABLA"] + "=" + r["ULT_CVE"]));
        }

        /// <summary>The article (with its stock), the customer REMC1, the remission folio series, the counters and tax scheme 1.</summary>
        private void Catalogo(string clave, float exist)
        {
            // Deleted and reinserted so each test starts from the stock it passes, whatever
            // earlier runs left.
            db.Exec("DELETE FROM " + Sae + "INVE01 WHERE CVE_ART=@c", DatabaseFixture.P("@c", clave));
            db.Exec("INSERT INTO " + Sae + "INVE01 (CVE_ART, DESCR, UNI_MED, EXIST, COSTO_PROM, ULT_COSTO) VALUES (@c, 'Articulo', 'pz', @e, 8, 8)",
                DatabaseFixture.P("@c", clave), DatabaseFixture.P("@e", exist));
            // The customer is recreated on every call with the name that the read-back tests
            // expect.
            db.Exec("DELETE FROM " + Sae + "CLIE01 WHERE CLAVE='REMC1'");
            db.Exec("INSERT INTO " + Sae + "CLIE01 (CLAVE, STATUS, NOMBRE, RFC, SALDO) VALUES ('REMC1', 'A', 'Cliente remision', 'XAXX010101000', 0)");
            // The series is created only when it is missing and then keeps its last folio, so
            // tests check folios relative to a value read beforehand.
            if (Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC='R' AND SERIE='STAND.'")) == 0)
                db.Exec("INSERT INTO " + Sae + "FOLIOSF01 (TIP_DOC, SERIE, FOLIODESDE, FOLIOHASTA, ULT_DOC) VALUES ('R', 'STAND.', 1, 999999, 0)");
            // Each counter row is added at 0 only if it is absent; existing values are left as
            // they are.
            foreach (int id in new[] { 56, 58, 62, 44, 55, 32 })
                if (Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM " + Sae + "TBLCONTROL01 WHERE ID_TABLA=@i", DatabaseFixture.P("@i", id))) == 0)
                    db.Exec("INSERT INTO " + Sae + "TBLCONTROL01 (ID_TABLA, ULT_CVE) VALUES (@i, 0)", DatabaseFixture.P("@i", id));
            // Tax scheme 1 has 16 in the fourth tax, matching the IVA of 16 on each test line.
            if (Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM " + Sae + "IMPU01 WHERE CVE_ESQIMPU=1")) == 0)
                db.Exec("INSERT INTO " + Sae + "IMPU01 (CVE_ESQIMPU, DESCRIPESQ, IMPUESTO1, IMPUESTO2, IMPUESTO3, IMPUESTO4, IMP1APLICA, IMP2APLICA, IMP3APLICA, IMP4APLICA, STATUS) " +
                        "VALUES (1, 'IVA 16', 0, 0, 0, 16, 6, 6, 6, 6, 'A')");
        }

        private static AltaFacturaRemisionSae_Partida Partida(string clave, float cantidad, float precio, string observacion = "", string tipo = "P")
        {
            // Defaults shared by every test line: cost 8, tax scheme 1, IVA 16, warehouse 1. The
            // type defaults to "P", and the tests pass "S" for a line that moves no stock.
            var partida = new AltaFacturaRemisionSae_Partida { Producto = clave, Cantidad = cantidad, PrecioUnitario = precio, Costo = 8, Unidad = "pz", TipoProd = tipo, Esquema = 1, Iva = 16, NumeroAlmacen = 1 };
            partida.Observacion = new Observacion { Content = observacion };
            return partida;
        }

        private static AltaFacturaRemisionSae Remision(params AltaFacturaRemisionSae_Partida[] partidas)
        {
            // A cash sale for customer REMC1 with no seller; the parameter list may be empty,
            // which FailedSaveKeepsNothing uses to build a remission with no lines.
            var remision = new AltaFacturaRemisionSae { TipoVenta = new TipoVenta { Clave = 1 }, Condicion = "CONTADO", Esquema = 1 };
            remision.setCliente(new ClienteSae { CLAVE = "REMC1", NOMBRE = "Cliente remision", RFC = "XAXX010101000" });
            remision.setVendedor(null);
            foreach (var p in partidas) remision.Partidas.Add(p);
            return remision;
        }
    }
}
