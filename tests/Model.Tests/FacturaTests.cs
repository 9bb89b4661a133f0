/*
 * Integration tests that save and cancel invoices and returns through FacturaServices and
 * FacturaDevolucionServices, then read the SAE tables back to check headers, lines, kardex
 * movements, receivables, balances, stock, document links and uploaded XML files. The constructor
 * seeds counters, folio series and a tax scheme only where they are missing, and moves
 * AppConfig.UrlFtp to an unreachable address that Dispose later replaces. Helpers build customers,
 * articles, invoices and returns; Ftp() starts one local FTP server per fixture and shares it
 * through static fields under a lock. Cancellations rebuild the document from repositories before
 * calling the service, and tests that switch multi-warehouse on switch it off again in finally.
 */
using System;
using System.IO;
using System.Linq;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, which these tests rely on: they share
    /// the fixture's database, the datos_empresa flags, the counters and the static
    /// AppConfig.UrlFtp.
    /// </summary>
    [Collection("db")]
    public class FacturaTests : IDisposable
    {
        /// <summary>
        /// Three-part name prefix into the SAE database, so Sae + "CLIE01" names that database's
        /// table; tables written without it (CATALOGO_CLIENTES, datos_empresa,
        /// EstVentasRefacciones) resolve in the connection's own database.
        /// </summary>
        private const string Sae = DatabaseFixture.Sae + ".dbo.";
        /// <summary>
        /// These are static because xUnit creates a new instance for every test. ftpOwner records
        /// which fixture the running server belongs to, so every test against that fixture reuses
        /// it, and ftpLock guards the check-and-start in Ftp().
        /// </summary>
        private static readonly object ftpLock = new object();
        private static DatabaseFixture ftpOwner;
        private static string ftpUrl, ftpDir;
        private readonly DatabaseFixture db;
        /// <summary>
        /// The user passed to every save and cancel call in this class.
        /// </summary>
        private readonly Usuario usuario = new Usuario { Id = 7, Name = "Cajero" };
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the configured
        /// address before the constructor overwrites it.
        /// </summary>
        private readonly string urlFtp = AppConfig.UrlFtp;

        public FacturaTests(DatabaseFixture db)
        {
            this.db = db;
            // No upload may reach the default address; tests that upload point this at their own server.
            AppConfig.UrlFtp = "ftp://127.0.0.1:1/CEDIS/";
            // Counters and folio series the documents take their keys from; shared, so only added when missing.
            foreach (int id in new[] { 32, 44, 55, 56, 58, 62 })
                db.Exec("INSERT INTO " + Sae + "TBLCONTROL01 (ID_TABLA, ULT_CVE) SELECT @id, 0 WHERE NOT EXISTS (SELECT 1 FROM " + Sae + "TBLCONTROL01 WHERE ID_TABLA = @id)", DatabaseFixture.P("@id", id));
            // Folio series 'STAND.' for invoices (F) and returns (D); the tests assert that a
            // saved document's folio equals ULT_DOC of its series, and a rejected save must leave
            // ULT_DOC unchanged.
            foreach (string tipo in new[] { "F", "D" })
                db.Exec("INSERT INTO " + Sae + "FOLIOSF01 (TIP_DOC, SERIE, ULT_DOC) SELECT @t, 'STAND.', 0 WHERE NOT EXISTS (SELECT 1 FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC = @t AND SERIE = 'STAND.')", DatabaseFixture.P("@t", tipo));
            // Tax scheme 9101 with IMPUESTO4 = 16. A 3-unit line at 50 under it gives 150 + 24 =
            // 174, the amount most tests expect.
            db.Exec("INSERT INTO " + Sae + "IMPU01 (CVE_ESQIMPU, IMPUESTO1, IMPUESTO2, IMPUESTO3, IMPUESTO4, IMP1APLICA, IMP2APLICA, IMP3APLICA, IMP4APLICA) SELECT 9101, 0, 0, 0, 16, 6, 6, 6, 6 WHERE NOT EXISTS (SELECT 1 FROM " + Sae + "IMPU01 WHERE CVE_ESQIMPU = 9101)");
        }

        public void Dispose()
        {
            // Restores the address captured at construction, so later tests do not inherit either
            // the port-1 address or this class's FTP server.
            AppConfig.UrlFtp = urlFtp;
        }

        /// <summary>Customer (SAE and ERP, balance 100, 30 days) and article (stock 10 in INVE and warehouse 1).</summary>
        private ClienteSae Seed(string cliente, string articulo)
        {
            // Each test passes its own FAC-Cn / FAC-An keys. Nothing in this class deletes these
            // rows, so reusing a key would mix its rows with an earlier test's rows.
            db.Exec("INSERT INTO " + Sae + "CLIE01 (CLAVE, STATUS, NOMBRE, RFC, SALDO) VALUES (@c, 'A', 'Cliente Factura', 'XAXX010101000', 100)", DatabaseFixture.P("@c", cliente));
            // The same customer is also written to CATALOGO_CLIENTES with balance 100, because the
            // tests check both balances.
            db.Exec("INSERT INTO CATALOGO_CLIENTES (CLAVE, NOMBRE, DIASCRED, SALDO) VALUES (@c, 'Cliente Factura', 30, 100)", DatabaseFixture.P("@c", cliente));
            // INVE01 and MULT01 both start at 10, so the tests can see total stock and warehouse-1
            // stock move separately. RejectedInvoiceKeepsNothing lowers only MULT01.
            db.Exec("INSERT INTO " + Sae + "INVE01 (CVE_ART, DESCR, EXIST, COSTO_PROM, CVE_ESQIMPU) VALUES (@a, 'Articulo', 10, 20, 9101)", DatabaseFixture.P("@a", articulo));
            db.Exec("INSERT INTO " + Sae + "MULT01 (CVE_ART, CVE_ALM, STATUS, EXIST) VALUES (@a, 1, 'A', 10)", DatabaseFixture.P("@a", articulo));
            // The returned object mirrors the inserted row rather than being read back, so a test
            // that changes the stored balance must also change this object
            // (InvoiceReturnIsSavedAndCancelled sets both).
            return new ClienteSae { CLAVE = cliente, NOMBRE = "Cliente Factura", RFC = "XAXX010101000", SALDO = 100 };
        }

        private static AltaFacturaSae_Partida Partida(string articulo, float cantidad)
        {
            // Each unit sells at 50 with cost 20, 16 % IVA under scheme 9101, from warehouse 1. A
            // quantity of 3 therefore gives the 174 total, and the 20 reappears as the reversing
            // movement's COSTO.
            var partida = new AltaFacturaSae_Partida { Producto = articulo, Cantidad = cantidad, PrecioUnitario = 50, Costo = 20, Iva = 16, Esquema = 9101, TipoProd = "P", Unidad = "pz", NumeroAlmacen = 1 };
            partida.Observacion.Content = "partida";
            return partida;
        }

        private static AltaFacturaSae Factura(ClienteSae cliente, params AltaFacturaSae_Partida[] partidas)
        {
            // "Directa" means the invoice is not tied to another document; tests that link it
            // change TipoFactura after building. The header stays on scheme 9101 even when a line
            // uses another scheme.
            var factura = new AltaFacturaSae { TipoFactura = "Directa", TipoVenta = new TipoVenta { Clave = 1 }, NumeroAlmacen = 1, Esquema = 9101 };
            factura.setCliente(cliente);
            factura.setVendedor(new VEND { CVE_VEND = "V1", NOMBRE = "Vendedor" });
            factura.Observacion.Content = "Entrega en tienda";
            // Lines are added in the order given. Calling Factura(cliente) with no lines is how
            // RejectedInvoiceKeepsNothing triggers "No existen partidas".
            foreach (var partida in partidas) factura.Partidas.Add(partida);
            return factura;
        }

        /// <summary>A local FTP server (pyftpdlib) with the folders the services upload to; AppConfig.UrlFtp points at it.</summary>
        private string Ftp()
        {
            lock (ftpLock)
            {
                // Compares fixture references. A different fixture instance gets a new server on a
                // fresh port, with a folder under its own DataDir. Otherwise the cached URL is
                // returned without starting anything.
                if (ftpOwner != db)
                {
                    int port = DatabaseFixture.FreePort();
                    ftpDir = Path.Combine(db.DataDir, "ftp-facturas");
                    // Creates the two folders in which the tests later search for uploaded and
                    // cancellation XML files.
                    Directory.CreateDirectory(Path.Combine(ftpDir, "Transferencia", "FACTF"));
                    Directory.CreateDirectory(Path.Combine(ftpDir, "Transferencia", "Cancelacion", "FACTF"));
                    db.Start("/usr/bin/python3", string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"{1}\" -u FTP_USER -P FTP_PASSWORD", port, ftpDir), null, port);
                    // Unlike the constructor's address, this URL has no folder path, so uploads
                    // land in the Transferencia folders directly under ftpDir.
                    ftpUrl = string.Format("ftp://127.0.0.1:{0}/", port);
                    ftpOwner = db;
                }
                return ftpUrl;
            }
        }

        private object Value(string sql, params object[] args)
        {
            // Binds arguments by position through Select's index overload: Value(sql, a, b) passes
            // a as @p0 and b as @p1. Callers convert the raw object returned by db.Scalar.
            var parameters = args.Select((a, i) => DatabaseFixture.P("@p" + i, a)).ToArray();
            return db.Scalar(sql, parameters);
        }

        /// <summary>
        /// Full round trip for a direct 3-unit invoice with multi-warehouse on. Saving posts the
        /// sale everywhere and uploads its XML; cancelling with the reloaded invoice reverses each
        /// effect and uploads a cancellation XML.
        /// </summary>
        [Fact]
        public void InvoiceIsSavedAndCancelled()
        {
            ClienteSae cliente = Seed("FAC-C1", "FAC-A1");
            try
            {
                AppConfig.UrlFtp = Ftp();
                // Turning multi-warehouse on means both INVE01 and MULT01 are expected to move.
                // The finally block turns it off because datos_empresa is shared with the other
                // tests.
                db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 1");
                AltaFacturaSae factura = Factura(cliente, Partida("FAC-A1", 3));

                FacturaServices services = FacturaServices.getInstance();
                // LOG_ERRORES is the assertion message, so a refused save reports the service's
                // own reason.
                Assert.True(services.save(factura, usuario), services.LOG_ERRORES);

                string folio = factura.Folio;
                // The folio must be the number just taken from series F. It is trimmed before
                // parsing, as the stored key can carry padding.
                Assert.Equal(Convert.ToInt32(folio.Trim()), Convert.ToInt32(Value("SELECT ULT_DOC FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC = 'F'")));
                var header = db.Rows("SELECT * FROM " + Sae + "FACTF01 WHERE CVE_DOC = @p", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal("E", header["STATUS"]);
                // 3 × 50 = 150, plus 16 % = 24, gives 174.
                Assert.Equal(174.0, Convert.ToDouble(header["IMPORTE"]), 2);
                Assert.Equal("Emitida", new SqlFACTFRepository().getAllEstatus().Single(f => f.CVE_DOC == folio).ESTATUS);
                // The header reaches its note, its display customer data and its log entry through
                // CVE_OBS, DAT_MOSTR and CVE_BITA. The log activity is compared as the padded
                // string "    2".
                Assert.Equal("Entrega en tienda", Value("SELECT STR_OBS FROM " + Sae + "OBS_DOCF01 WHERE CVE_OBS = @p0", header["CVE_OBS"]));
                Assert.Equal("Cliente Factura", Value("SELECT NOMBRE FROM " + Sae + "INFCLI01 WHERE CVE_INFO = @p0", header["DAT_MOSTR"]));
                Assert.Equal("    2", Value("SELECT CVE_ACTIVIDAD FROM " + Sae + "BITA01 WHERE CVE_BITA = @p0", header["CVE_BITA"]));
                var linea = db.Rows("SELECT * FROM " + Sae + "PAR_FACTF01 WHERE CVE_DOC = @p", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal(3.0, Convert.ToDouble(linea["CANT"]));
                // There is exactly one kardex row for the invoice, tied to the line through
                // NUM_MOV, with CVE_CPTO 51 and running stock 10 - 3 = 7.
                var kardex = db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE REFER = @p AND TIPO_DOC = 'F'", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal(linea["NUM_MOV"].ToString(), kardex["NUM_MOV"].ToString());
                Assert.Equal(51, Convert.ToInt32(kardex["CVE_CPTO"]));
                Assert.Equal(7.0, Convert.ToDouble(kardex["EXISTENCIA"]));
                // The movement's CVE_FOLIO equals the current value of counter 32, so the save
                // took the kardex folio from that counter.
                Assert.Equal(Value("SELECT ULT_CVE FROM " + Sae + "TBLCONTROL01 WHERE ID_TABLA = 32").ToString(), kardex["CVE_FOLIO"]);
                // A 174 charge in CUEN_M01 raises both balances from 100 to 274.
                Assert.Equal(174.0, Convert.ToDouble(Value("SELECT IMPORTE FROM " + Sae + "CUEN_M01 WHERE DOCTO = @p0 AND CVE_CLIE = 'FAC-C1'", folio)), 2);
                Assert.Equal(274.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C1'")), 2);
                Assert.Equal(274.0, Convert.ToDouble(Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = 'FAC-C1'")), 2);
                // Stock falls 10 - 3 = 7 in total and in warehouse 1, and the month's sales
                // statistic records the 3 units.
                Assert.Equal(7.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A1'")));
                Assert.Equal(7.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "MULT01 WHERE CVE_ART = 'FAC-A1'")));
                Assert.Equal(3.0, Convert.ToDouble(Value("SELECT CANT_MES1 FROM EstVentasRefacciones WHERE CVE_ART = 'FAC-A1'")));
                // Exactly one XML file was uploaded whose name ends in FactF plus the trimmed
                // folio.
                Assert.Single(Directory.GetFiles(Path.Combine(ftpDir, "Transferencia", "FACTF"), "*FactF" + folio.Trim() + ".xml"));

                // Cancel, with the invoice as the front end loads it back.
                AltaFacturaSae cancelar = new SqlAltaFacturaSaeRepository().getByFolioDocumento(folio);
                // The lines are read from PAR_FACTF01, converted with FromPartidaFactF and
                // appended to the loaded header. Cancel works from this rebuilt object, not from
                // the one that was saved.
                foreach (PAR_FACTF par in new SqlPAR_FACTFRepository().getBy(folio)) cancelar.Partidas.Add(AltaFacturaSae_Partida.FromPartidaFactF(par));
                Assert.True(services.Cancel(cancelar, usuario), services.LOG_ERRORES);

                // After cancelling, the status is C and the 174 charge row is deleted rather than
                // offset. Balances return to 100 and stock to 10.
                Assert.Equal("C", Value("SELECT STATUS FROM " + Sae + "FACTF01 WHERE CVE_DOC = @p0", folio));
                Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "CUEN_M01 WHERE DOCTO = @p0 AND CVE_CLIE = 'FAC-C1'", folio)));
                Assert.Equal(100.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C1'")), 2);
                Assert.Equal(100.0, Convert.ToDouble(Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = 'FAC-C1'")), 2);
                Assert.Equal(10.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A1'")));
                Assert.Equal(10.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "MULT01 WHERE CVE_ART = 'FAC-A1'")));
                // The reversing movement is selected by SIGNO = 1 and points back to the sale
                // through MOV_ENLAZADO. Its running stock is 7 + 3 = 10, and its cost is the
                // seeded 20.
                var reverso = db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE REFER = @p AND TIPO_DOC = 'F' AND SIGNO = 1", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal(kardex["NUM_MOV"].ToString(), reverso["MOV_ENLAZADO"].ToString());
                Assert.Equal(10.0, Convert.ToDouble(reverso["EXISTENCIA"]));
                Assert.Equal(20.0, Convert.ToDouble(reverso["COSTO"]));
                // The sales statistic goes back to 3 - 3 = 0.
                Assert.Equal(0.0, Convert.ToDouble(Value("SELECT CANT_MES1 FROM EstVentasRefacciones WHERE CVE_ART = 'FAC-A1'")));
                // The cancellation XML goes to its own folder, and its body carries CVE_DOC with
                // the folio exactly as stored, untrimmed.
                string cancelacion = Directory.GetFiles(Path.Combine(ftpDir, "Transferencia", "Cancelacion", "FACTF"), "*FactF" + folio.Trim() + ".xml").Single();
                Assert.Contains("<CVE_DOC>" + folio + "</CVE_DOC>", File.ReadAllText(cancelacion));
            }
            finally
            {
                db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 0");
            }
        }

        /// <summary>An issued invoice of 3 units at 50 + 16% IVA (174) for the customer, written as SAE holds it.</summary>
        private void FacturaEmitida(string folio, string cliente, string articulo)
        {
            // The header is written directly with STATUS E, ENLAZADO O and an empty TIP_DOC_E, so
            // it reads as an issued invoice not linked to anything. No receivable or kardex rows
            // are written.
            db.Exec("INSERT INTO " + Sae + "FACTF01 (TIP_DOC, CVE_DOC, CVE_CLPV, STATUS, ENLAZADO, TIP_DOC_E, IMPORTE) VALUES ('F', @f, @c, 'E', 'O', '', 174)", DatabaseFixture.P("@f", folio), DatabaseFixture.P("@c", cliente));
            db.Exec("INSERT INTO " + Sae + "PAR_FACTF01 (CVE_DOC, NUM_PAR, CVE_ART, CANT, PXS, PREC, IMPU4, TIPO_PROD, UNI_VENTA, NUM_ALM, CVE_ESQ) VALUES (@f, 1, @a, 3, 3, 50, 16, 'P', 'pz', 1, 9101)", DatabaseFixture.P("@f", folio), DatabaseFixture.P("@a", articulo));
            // Balances are set to 274 rather than increased, so three calls for one customer still
            // leave 274, the value InvoiceCancelIsRefusedWhenCancelledReturnedOrPaid asserts.
            db.Exec("UPDATE " + Sae + "CLIE01 SET SALDO = 274 WHERE CLAVE = @c", DatabaseFixture.P("@c", cliente));
            db.Exec("UPDATE CATALOGO_CLIENTES SET SALDO = 274 WHERE CLAVE = @c", DatabaseFixture.P("@c", cliente));
        }

        private static AltaFacturaDevolucionSae Devolucion(ClienteSae cliente, string tipo)
        {
            // The caller picks TipoFactura: "Directa" for a standalone return, "Factura" when its
            // lines come from an invoice. Unlike Factura, no warehouse is set on the header; each
            // line carries its own.
            var devolucion = new AltaFacturaDevolucionSae { TipoFactura = tipo, TipoVenta = new TipoVenta { Clave = 1 }, Esquema = 9101 };
            devolucion.setCliente(cliente);
            devolucion.setVendedor(new VEND { CVE_VEND = "V1", NOMBRE = "Vendedor" });
            devolucion.Observacion.Content = "Producto danado";
            return devolucion;
        }

        /// <summary>
        /// A direct return of 3 units is saved, then cancelled, and a second cancel is refused.
        /// </summary>
        [Fact]
        public void InvoiceReturnIsSavedAndCancelled()
        {
            ClienteSae cliente = Seed("FAC-C2", "FAC-A2");
            // Only CLIE01 and the object are raised to 274; CATALOGO_CLIENTES keeps Seed's 100.
            // The assertions still expect both tables at 100 after the return and both at 274
            // after its cancel.
            cliente.SALDO = 274;
            db.Exec("UPDATE " + Sae + "CLIE01 SET SALDO = 274 WHERE CLAVE = 'FAC-C2'");
            try
            {
                db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 1");
                AltaFacturaDevolucionSae devolucion = Devolucion(cliente, "Directa");
                devolucion.SuPedido = "PED-3";
                // Returning 3 units at 50 + 16 % gives a credit of 174 and puts stock back up to
                // 10 + 3 = 13.
                var devuelta = new AltaFacturaDevolucionSae_Partida { Producto = "FAC-A2", Cantidad = 3, PrecioUnitario = 50, Costo = 20, Iva = 16, Esquema = 9101, TipoProd = "P", Unidad = "pz", NumeroAlmacen = 1 };
                devolucion.Partidas.Add(devuelta);

                // This test never calls Ftp(), so the save and cancel run with the constructor's
                // unreachable FTP address still set.
                FacturaDevolucionServices services = FacturaDevolucionServices.getInstance();
                Assert.True(services.save(devolucion, usuario), services.LOG_ERRORES);

                string folio = devolucion.Folio;
                Assert.Equal(Convert.ToInt32(folio.Trim()), Convert.ToInt32(Value("SELECT ULT_DOC FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC = 'D'")));
                var header = db.Rows("SELECT * FROM " + Sae + "FACTD01 WHERE CVE_DOC = @p", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal("E", header["STATUS"]);
                Assert.Equal(174.0, Convert.ToDouble(header["IMPORTE"]), 2);
                // SuPedido is stored and read back as CVE_PEDI.
                Assert.Equal("PED-3", new SqlFACTDRepository().getAllEstatus().Single(f => f.CVE_DOC == folio).CVE_PEDI);
                Assert.Equal("Producto danado", Value("SELECT STR_OBS FROM " + Sae + "OBS_DOCF01 WHERE CVE_OBS = @p0", header["CVE_OBS"]));
                var linea = db.Rows("SELECT * FROM " + Sae + "PAR_FACTD01 WHERE CVE_DOC = @p", DatabaseFixture.P("@p", folio)).Single();
                var kardex = db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE REFER = @p AND TIPO_DOC = 'D'", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal(linea["NUM_MOV"].ToString(), kardex["NUM_MOV"].ToString());
                // The return's movement has CVE_CPTO 2 and running stock 13.
                Assert.Equal(2, Convert.ToInt32(kardex["CVE_CPTO"]));
                Assert.Equal(13.0, Convert.ToDouble(kardex["EXISTENCIA"]));
                Assert.Equal(13.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A2'")));
                Assert.Equal(13.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "MULT01 WHERE CVE_ART = 'FAC-A2'")));
                // A CUEN_M01 row with NUM_CPTO 8 for 174 brings the balance to 274 - 174 = 100.
                var abono = db.Rows("SELECT * FROM " + Sae + "CUEN_M01 WHERE DOCTO = @p AND CVE_CLIE = 'FAC-C2'", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal(8, Convert.ToInt32(abono["NUM_CPTO"]));
                Assert.Equal(174.0, Convert.ToDouble(abono["IMPORTE"]), 2);
                Assert.Equal(100.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C2'")), 2);
                Assert.Equal(100.0, Convert.ToDouble(Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = 'FAC-C2'")), 2);

                // Cancel, with the return as the front end loads it back.
                AltaFacturaDevolucionSae cancelar = Devolucion(new SqlClienteSaeRepository().getClienteByClave("FAC-C2"), "Directa");
                // The return is rebuilt from a freshly read customer, with the folio set by hand
                // and the lines taken from PAR_FACTD01.
                cancelar.Folio = folio;
                foreach (PAR_FACTD par in new SqlPAR_FACTDRepository().getBy(folio)) cancelar.Partidas.Add(AltaFacturaDevolucionSae_Partida.FromPartidaFactD(par));
                Assert.True(services.cancel(cancelar, usuario), services.LOG_ERRORES);

                // After cancelling, the status is C and the credit row is deleted. Stock goes back
                // 13 - 3 = 10 through a reversing movement with CVE_CPTO 56 linked to the
                // original, and both balances return to 274.
                Assert.Equal("C", Value("SELECT STATUS FROM " + Sae + "FACTD01 WHERE CVE_DOC = @p0", folio));
                Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "CUEN_M01 WHERE DOCTO = @p0 AND CVE_CLIE = 'FAC-C2'", folio)));
                Assert.Equal(10.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A2'")));
                Assert.Equal(10.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "MULT01 WHERE CVE_ART = 'FAC-A2'")));
                var reverso = db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE REFER = @p AND TIPO_DOC = 'D' AND CVE_CPTO = 56", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal(kardex["NUM_MOV"].ToString(), reverso["MOV_ENLAZADO"].ToString());
                Assert.Equal(10.0, Convert.ToDouble(reverso["EXISTENCIA"]));
                Assert.Equal(274.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C2'")), 2);
                Assert.Equal(274.0, Convert.ToDouble(Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = 'FAC-C2'")), 2);

                // A cancelled return cannot be cancelled again.
                Assert.False(services.cancel(cancelar, usuario));
                // Stock is still 10, so the refused second cancel posted no further reversal.
                Assert.Equal(10.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A2'")));
            }
            finally
            {
                db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 0");
            }
        }

        [Fact]
        public void ReturnAgainstAnInvoiceCreditsItMarksItAndCancelUndoesIt()
        {
            ClienteSae cliente = Seed("FAC-C3", "FAC-A3");
            // Scheme 9100 has every tax at 0; the existence check keeps the insert from repeating.
            db.Exec("INSERT INTO " + Sae + "IMPU01 (CVE_ESQIMPU, IMPUESTO1, IMPUESTO2, IMPUESTO3, IMPUESTO4, IMP1APLICA, IMP2APLICA, IMP3APLICA, IMP4APLICA) SELECT 9100, 0, 0, 0, 0, 6, 6, 6, 6 WHERE NOT EXISTS (SELECT 1 FROM " + Sae + "IMPU01 WHERE CVE_ESQIMPU = 9100)");
            // An invoice of 3 units at 50 on a 0 % line (150), under a 16 % header scheme.
            AppConfig.UrlFtp = Ftp();
            AltaFacturaSae_Partida exenta = Partida("FAC-A3", 3);
            // The line carries scheme 9100 and Iva 0 while the header stays on 9101, so the
            // invoice totals 3 × 50 = 150. The balance becomes 100 + 150 = 250 and stock 10 - 3 =
            // 7.
            exenta.Esquema = 9100;
            exenta.Iva = 0;
            FacturaServices facturas = FacturaServices.getInstance();
            Assert.True(facturas.save(Factura(cliente, exenta), usuario), facturas.LOG_ERRORES);

            // The customer's open invoice with its lines, as the front end offers it; 1 of the 3 units comes back.
            AltaFacturaSae factura = new SqlAltaFacturaSaeRepository().getByClaveCliente("FAC-C3").Single();
            // Single() holds because this customer's only open invoice is the one just saved. Each
            // of its lines is converted with the invoice folio, which ties the return line to it.
            AltaFacturaDevolucionSae devolucion = Devolucion(new SqlClienteSaeRepository().getClienteByClave("FAC-C3"), "Factura");
            foreach (AltaFacturaSae_Partida linea in factura.Partidas)
            {
                var partida = AltaFacturaDevolucionSae_Partida.FromPartidaFactura(linea, factura.Folio);
                partida.Cantidad = 1;
                devolucion.Partidas.Add(partida);
            }

            FacturaDevolucionServices services = FacturaDevolucionServices.getInstance();
            Assert.True(services.save(devolucion, usuario), services.LOG_ERRORES);

            string folio = devolucion.Folio;
            // The return's header is marked as coming from a document of type F.
            Assert.Equal("F", Value("SELECT TIP_DOC_E FROM " + Sae + "FACTD01 WHERE CVE_DOC = @p0", folio));
            // The return line keeps the invoice line's 0 %, not the header's 16 %.
            Assert.Equal(0.0, Convert.ToDouble(Value("SELECT IMPU4 FROM " + Sae + "PAR_FACTD01 WHERE CVE_DOC = @p0", folio)));
            // The credit is a CUEN_DET01 detail against the invoice (REFER) for 1 × 50 = 50 with
            // no tax. CUEN_M01 still holds only the invoice's charge, the balance drops 250 - 50 =
            // 200, and stock rises 7 + 1 = 8.
            var abono = db.Rows("SELECT * FROM " + Sae + "CUEN_DET01 WHERE DOCTO = @p", DatabaseFixture.P("@p", folio)).Single();
            Assert.Equal(factura.Folio, abono["REFER"]);
            Assert.Equal(50.0, Convert.ToDouble(abono["IMPORTE"]), 2);
            Assert.Equal(1L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "CUEN_M01 WHERE CVE_CLIE = 'FAC-C3'")));
            Assert.Equal(200.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C3'")), 2);
            Assert.Equal(8.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A3'")));
            // Each document gets a link row naming the other in CVE_DOC_E. Sorted by ANT_SIG, the
            // "A" row names the invoice and the "S" row names the return.
            var enlaces = db.Rows("SELECT * FROM " + Sae + "DOCTOSIGF01 WHERE (TIP_DOC = 'D' AND CVE_DOC = @p) OR (TIP_DOC = 'F' AND CVE_DOC = @f) ORDER BY ANT_SIG", DatabaseFixture.P("@p", folio), DatabaseFixture.P("@f", factura.Folio));
            Assert.Equal(new[] { "A", "S" }, enlaces.Select(e => e["ANT_SIG"].ToString()));
            Assert.Equal(new[] { factura.Folio, folio }, enlaces.Select(e => e["CVE_DOC_E"].ToString()));
            // The invoice line's pending quantity drops 3 - 1 = 2, and the invoice is marked
            // ENLAZADO P with TIP_DOC_E D.
            Assert.Equal(2.0, Convert.ToDouble(Value("SELECT PXS FROM " + Sae + "PAR_FACTF01 WHERE CVE_DOC = @p0", factura.Folio)));
            var marcada = db.Rows("SELECT ENLAZADO, TIP_DOC_E FROM " + Sae + "FACTF01 WHERE CVE_DOC = @p", DatabaseFixture.P("@p", factura.Folio)).Single();
            Assert.Equal("P", marcada["ENLAZADO"]);
            Assert.Equal("D", marcada["TIP_DOC_E"]);

            // Cancel, with the return as the front end loads it back: credit, pending quantity and mark are undone.
            AltaFacturaDevolucionSae cancelar = Devolucion(new SqlClienteSaeRepository().getClienteByClave("FAC-C3"), "Factura");
            // The return is rebuilt the same way as in InvoiceReturnIsSavedAndCancelled, but with
            // type "Factura".
            cancelar.Folio = folio;
            foreach (PAR_FACTD par in new SqlPAR_FACTDRepository().getBy(folio)) cancelar.Partidas.Add(AltaFacturaDevolucionSae_Partida.FromPartidaFactD(par));
            Assert.True(services.cancel(cancelar, usuario), services.LOG_ERRORES);

            // Cancelling reverses each step: the balance goes 200 + 50 = 250, stock 8 - 1 = 7, the
            // detail row is deleted, pending goes back to 3 and ENLAZADO to O.
            Assert.Equal(250.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C3'")), 2);
            Assert.Equal(7.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A3'")));
            Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "CUEN_DET01 WHERE DOCTO = @p0", folio)));
            Assert.Equal(3.0, Convert.ToDouble(Value("SELECT PXS FROM " + Sae + "PAR_FACTF01 WHERE CVE_DOC = @p0", factura.Folio)));
            Assert.Equal("O", Value("SELECT ENLAZADO FROM " + Sae + "FACTF01 WHERE CVE_DOC = @p0", factura.Folio));
        }

        /// <summary>
        /// Builds a line bound to a source document. CantidadEsperada is the source line's pending
        /// quantity as the test states it, FolioEnlazado is the source key, and NumPartida 1
        /// matches the NUM_PAR 1 of the seeded source lines.
        /// </summary>
        private static AltaFacturaSae_Partida Enlazada(string articulo, float cantidad, float esperada, string folio)
        {
            AltaFacturaSae_Partida partida = Partida(articulo, cantidad);
            partida.IsBindingToDocument = true;
            partida.CantidadEsperada = esperada;
            partida.FolioEnlazado = folio;
            partida.NumPartida = 1;
            return partida;
        }

        /// <summary>
        /// An invoice is taken from part of a quote and another from a whole remission. Only the
        /// quote's invoice moves stock, and cancelling the remission's invoice restores the
        /// remission.
        /// </summary>
        [Fact]
        public void InvoiceFromAQuoteOrRemissionMarksItAndCancelFreesTheRemission()
        {
            ClienteSae cliente = Seed("FAC-C4", "FAC-A4");
            // Quote FAC-Q4 has 5 units pending and remission FAC-R4 has 2, both open (ENLAZADO O).
            db.Exec("INSERT INTO " + Sae + "FACTC01 (TIP_DOC, CVE_DOC, CVE_CLPV, STATUS, ENLAZADO) VALUES ('C', 'FAC-Q4', 'FAC-C4', 'E', 'O')");
            db.Exec("INSERT INTO " + Sae + "PAR_FACTC01 (CVE_DOC, NUM_PAR, CVE_ART, CANT, PXS) VALUES ('FAC-Q4', 1, 'FAC-A4', 5, 5)");
            db.Exec("INSERT INTO " + Sae + "FACTR01 (TIP_DOC, CVE_DOC, CVE_CLPV, STATUS, ENLAZADO) VALUES ('R', 'FAC-R4', 'FAC-C4', 'E', 'O')");
            db.Exec("INSERT INTO " + Sae + "PAR_FACTR01 (CVE_DOC, NUM_PAR, CVE_ART, CANT, PXS) VALUES ('FAC-R4', 1, 'FAC-A4', 2, 2)");
            AppConfig.UrlFtp = Ftp();
            FacturaServices services = FacturaServices.getInstance();

            // 3 of the quote's 5: the quote is partly invoiced and the stock goes down.
            AltaFacturaSae deCotizacion = Factura(cliente, Enlazada("FAC-A4", 3, 5, "FAC-Q4"));
            // TipoFactura tells the service which kind of document FolioEnlazado refers to.
            deCotizacion.TipoFactura = "Cotizacion";
            Assert.True(services.save(deCotizacion, usuario), services.LOG_ERRORES);
            // The quote's pending quantity drops 5 - 3 = 2 and the quote is marked P toward F,
            // while the invoice records C as its source. The link rows list the quote and then the
            // invoice, and stock falls 10 - 3 = 7.
            Assert.Equal(2.0, Convert.ToDouble(Value("SELECT PXS FROM " + Sae + "PAR_FACTC01 WHERE CVE_DOC = 'FAC-Q4'")));
            var cotizacion = db.Rows("SELECT ENLAZADO, TIP_DOC_E FROM " + Sae + "FACTC01 WHERE CVE_DOC = 'FAC-Q4'").Single();
            Assert.Equal("P", cotizacion["ENLAZADO"]);
            Assert.Equal("F", cotizacion["TIP_DOC_E"]);
            Assert.Equal("C", Value("SELECT TIP_DOC_E FROM " + Sae + "FACTF01 WHERE CVE_DOC = @p0", deCotizacion.Folio));
            var enlaces = db.Rows("SELECT * FROM " + Sae + "DOCTOSIGF01 WHERE (TIP_DOC = 'F' AND CVE_DOC = @p) OR CVE_DOC = 'FAC-Q4' ORDER BY ANT_SIG", DatabaseFixture.P("@p", deCotizacion.Folio));
            Assert.Equal(new[] { "FAC-Q4", deCotizacion.Folio }, enlaces.Select(e => e["CVE_DOC_E"].ToString()));
            Assert.Equal(7.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A4'")));

            // The whole remission: its stock already left, so only the remission is marked.
            AltaFacturaSae deRemision = Factura(cliente, Enlazada("FAC-A4", 2, 2, "FAC-R4"));
            // Taking all 2 pending units, as the remission kind.
            deRemision.TipoFactura = "Remision";
            Assert.True(services.save(deRemision, usuario), services.LOG_ERRORES);
            // Pending drops 2 - 2 = 0, so the remission is marked T. Stock stays at 7, and no F
            // movement exists for this invoice.
            Assert.Equal(0.0, Convert.ToDouble(Value("SELECT PXS FROM " + Sae + "PAR_FACTR01 WHERE CVE_DOC = 'FAC-R4'")));
            Assert.Equal("T", Value("SELECT ENLAZADO FROM " + Sae + "FACTR01 WHERE CVE_DOC = 'FAC-R4'"));
            Assert.Equal(7.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A4'")));
            Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "MINVE01 WHERE REFER = @p0 AND TIPO_DOC = 'F'", deRemision.Folio)));

            // Cancelling it gives the remission its pending quantity back and leaves the stock alone.
            AltaFacturaSae cancelar = new SqlAltaFacturaSaeRepository().getByFolioDocumento(deRemision.Folio);
            foreach (PAR_FACTF par in new SqlPAR_FACTFRepository().getBy(deRemision.Folio)) cancelar.Partidas.Add(AltaFacturaSae_Partida.FromPartidaFactF(par));
            Assert.True(services.Cancel(cancelar, usuario), services.LOG_ERRORES);
            // The cancel restores the remission's 2 pending units and ENLAZADO O while stock stays
            // at 7.
            Assert.Equal(2.0, Convert.ToDouble(Value("SELECT PXS FROM " + Sae + "PAR_FACTR01 WHERE CVE_DOC = 'FAC-R4'")));
            Assert.Equal("O", Value("SELECT ENLAZADO FROM " + Sae + "FACTR01 WHERE CVE_DOC = 'FAC-R4'"));
            Assert.Equal(7.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A4'")));
        }

        /// <summary>Folio, counters, stock, balance and the customer's documents: what a rejected invoice must leave as it was.</summary>
        private string Estado(string cliente, string articulo)
        {
            // Joins nine values with "|" using their string forms, so one comparison of before and
            // after catches any change. The SUM covers every TBLCONTROL01 row, so a counter
            // consumed for any purpose shows up.
            return string.Join("|", Value("SELECT ULT_DOC FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC = 'F'"), Value("SELECT SUM(ULT_CVE) FROM " + Sae + "TBLCONTROL01"),
                Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = @p0", articulo), Value("SELECT EXIST FROM " + Sae + "MULT01 WHERE CVE_ART = @p0", articulo),
                Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = @p0", cliente), Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = @p0", cliente),
                Value("SELECT COUNT(*) FROM " + Sae + "FACTF01 WHERE CVE_CLPV = @p0", cliente), Value("SELECT COUNT(*) FROM " + Sae + "CUEN_M01 WHERE CVE_CLIE = @p0", cliente),
                Value("SELECT COUNT(*) FROM " + Sae + "MINVE01 WHERE CVE_ART = @p0", articulo));
        }

        /// <summary>
        /// Five invoices are refused for different reasons, and afterwards no trace of any of them
        /// may remain.
        /// </summary>
        [Fact]
        public void RejectedInvoiceKeepsNothing()
        {
            ClienteSae cliente = Seed("FAC-C5", "FAC-A5");
            // Warehouse 1 is left with 1 unit while the total stays at 10, so the warehouse check
            // can fail when the total check passes.
            db.Exec("UPDATE " + Sae + "MULT01 SET EXIST = 1 WHERE CVE_ART = 'FAC-A5'");
            // A quote header only, used as the source of the over-quantity line below.
            db.Exec("INSERT INTO " + Sae + "FACTC01 (TIP_DOC, CVE_DOC, CVE_CLPV, STATUS, ENLAZADO) VALUES ('C', 'FAC-Q5', 'FAC-C5', 'E', 'O')");
            string antes = Estado("FAC-C5", "FAC-A5");
            try
            {
                FacturaServices services = FacturaServices.getInstance();
                // An invoice with no lines is refused with "No existen partidas".
                Assert.False(services.save(Factura(cliente), usuario));
                Assert.Contains("No existen partidas", services.LOG_ERRORES);
                // 11 units against a total stock of 10 are refused with "negativo".
                Assert.False(services.save(Factura(cliente, Partida("FAC-A5", 11)), usuario));
                Assert.Contains("negativo", services.LOG_ERRORES);
                // Taking 3 units against a stated pending quantity of 2 is refused with "excede".
                AltaFacturaSae deMas = Factura(cliente, Enlazada("FAC-A5", 3, 2, "FAC-Q5"));
                deMas.TipoFactura = "Cotizacion";
                Assert.False(services.save(deMas, usuario));
                Assert.Contains("excede", services.LOG_ERRORES);
                // The central server cannot be reached: the upload is part of the transaction.
                Assert.False(services.save(Factura(cliente, Partida("FAC-A5", 2)), usuario));
                // Two units pass the total stock check with multi-warehouse off. This test never
                // calls Ftp(), so the failure comes from the constructor's unreachable address.
                Assert.Contains("Ftp no disponible", services.LOG_ERRORES);

                // With multi-warehouse on, the same 2 units exceed warehouse 1's single unit, so
                // the save is refused with "suficientes existencias".
                db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 1");
                Assert.False(services.save(Factura(cliente, Partida("FAC-A5", 2)), usuario));
                Assert.Contains("suficientes existencias", services.LOG_ERRORES);
            }
            finally
            {
                db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 0");
            }
            // This comparison sits outside the try, so it runs after multi-warehouse has been
            // switched off again. The folio, counters, stock, balances and document counts must
            // all match the snapshot.
            Assert.Equal(antes, Estado("FAC-C5", "FAC-A5"));
        }

        /// <summary>
        /// Each of three issued invoices is in a state that forbids cancelling: already cancelled,
        /// already returned, or already paid.
        /// </summary>
        [Fact]
        public void InvoiceCancelIsRefusedWhenCancelledReturnedOrPaid()
        {
            Seed("FAC-C6", "FAC-A6");
            FacturaEmitida("FAC-F6C", "FAC-C6", "FAC-A6");
            FacturaEmitida("FAC-F6D", "FAC-C6", "FAC-A6");
            FacturaEmitida("FAC-F6P", "FAC-C6", "FAC-A6");
            // One invoice is marked cancelled, one is linked to a return the way a saved return
            // marks it, and one gets a payment detail (NUM_CPTO 10) that references it.
            db.Exec("UPDATE " + Sae + "FACTF01 SET STATUS = 'C' WHERE CVE_DOC = 'FAC-F6C'");
            db.Exec("UPDATE " + Sae + "FACTF01 SET ENLAZADO = 'P', TIP_DOC_E = 'D' WHERE CVE_DOC = 'FAC-F6D'");
            db.Exec("INSERT INTO " + Sae + "CUEN_DET01 (CVE_CLIE, REFER, NUM_CPTO, DOCTO, IMPORTE) VALUES ('FAC-C6', 'FAC-F6P', 10, 'PAGO', 50)");
            // Snapshot of all counters, so the test can check that no refused cancel consumed a
            // key.
            string control = Value("SELECT SUM(ULT_CVE) FROM " + Sae + "TBLCONTROL01").ToString();
            FacturaServices services = FacturaServices.getInstance();
            // Each tuple pairs an invoice key with a fragment of the refusal message expected for
            // it.
            foreach (var caso in new[] { ("FAC-F6C", "cancelado previamente"), ("FAC-F6D", "Factura con devoluciones"), ("FAC-F6P", "cargos o abonos") })
            {
                AltaFacturaSae cancelar = new SqlAltaFacturaSaeRepository().getByFolioDocumento(caso.Item1);
                foreach (PAR_FACTF par in new SqlPAR_FACTFRepository().getBy(caso.Item1)) cancelar.Partidas.Add(AltaFacturaSae_Partida.FromPartidaFactF(par));
                // The invoice key is the assertion message, so a failure names the case.
                Assert.False(services.Cancel(cancelar, usuario), caso.Item1);
                Assert.Contains(caso.Item2, services.LOG_ERRORES);
            }
            // The invoices keep their statuses, stock stays at 10, the balance stays at the 274
            // FacturaEmitida set, and the counter sum is unchanged.
            Assert.Equal("C", Value("SELECT STATUS FROM " + Sae + "FACTF01 WHERE CVE_DOC = 'FAC-F6C'"));
            Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "FACTF01 WHERE CVE_DOC IN ('FAC-F6D', 'FAC-F6P') AND STATUS = 'C'")));
            Assert.Equal(10.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A6'")));
            Assert.Equal(274.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C6'")), 2);
            Assert.Equal(control, Value("SELECT SUM(ULT_CVE) FROM " + Sae + "TBLCONTROL01").ToString());
        }

        /// <summary>
        /// A return whose second line fails must also discard its first, valid line.
        /// </summary>
        [Fact]
        public void ReturnWithAFailingLineKeepsNothing()
        {
            ClienteSae cliente = Seed("FAC-C7", "FAC-A7");
            AltaFacturaDevolucionSae devolucion = Devolucion(cliente, "Directa");
            devolucion.Partidas.Add(new AltaFacturaDevolucionSae_Partida { Producto = "FAC-A7", Cantidad = 2, PrecioUnitario = 50, Esquema = 9101, TipoProd = "P", Unidad = "pz" });
            // The second line uses scheme 9199, for which this class inserts no IMPU01 row.
            devolucion.Partidas.Add(new AltaFacturaDevolucionSae_Partida { Producto = "FAC-A7", Cantidad = 1, PrecioUnitario = 50, Esquema = 9199, TipoProd = "P", Unidad = "pz" });
            // ULT_DOC of series D before the save, compared unchanged afterwards.
            object folio = Value("SELECT ULT_DOC FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC = 'D'");

            FacturaDevolucionServices services = FacturaDevolucionServices.getInstance();
            Assert.False(services.save(devolucion, usuario));

            // The valid first line left nothing behind: no folio taken, stock still 10, balance
            // still 100, and no kardex or receivable rows.
            Assert.Equal(folio, Value("SELECT ULT_DOC FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC = 'D'"));
            Assert.Equal(10.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A7'")));
            Assert.Equal(100.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C7'")), 2);
            Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "MINVE01 WHERE CVE_ART = 'FAC-A7'")));
            Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "CUEN_M01 WHERE CVE_CLIE = 'FAC-C7'")));
        }
    }
}
