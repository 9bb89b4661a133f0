/*
 * Integration tests of the exchange between a branch and a central FTP folder. The constructor
 * starts a local FTP server once per database fixture, points AppConfig.UrlFtp at it and sets the
 * branch numbers in datos_empresa; Dispose puts those back and deletes the local copies that the
 * readers leave. Upload tests seed purchases or sales in the Sae tables and check the files and
 * the data read back. Import tests write document XML with the XML repositories, upload it as a
 * branch would through Subir or Devolucion, run RecepcionTransferenciaServices.import, and check
 * the unprefixed tables, the stock and whether the remote files were removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model.Concrete;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Branch exchange over FTP, against a local pyftpdlib server (started once for this class)
    /// with the user and password the code has.
    /// </summary>
    [Collection("db")]
    public class TransferenciaTests : IDisposable
    {
        /// <summary>
        /// Prefix for the Sae tables; the tables the imports fill (ENTR, COMPDERP, INVEERP12 and
        /// the rest) are named without it.
        /// </summary>
        private const string Sae = DatabaseFixture.Sae + ".dbo.";
        /// <summary>
        /// Used both as the document date of the seeded rows and as the upload range.
        /// </summary>
        private static readonly DateTime Dia = new DateTime(2003, 5, 14);
        /// <summary>
        /// Static because xUnit builds a new instance of the class for each test, so the server is
        /// started again only when a different fixture arrives.
        /// </summary>
        private static DatabaseFixture ftpFixture;
        private static string ftpRoot;
        private static int ftpPort;
        private readonly DatabaseFixture db;
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the setting as it was
        /// before the test changed it, for Dispose to restore.
        /// </summary>
        private readonly string url = AppConfig.UrlFtp;
        /// <summary>
        /// The branch settings as found, restored by Dispose.
        /// </summary>
        private readonly Dictionary<string, object> sucursales;

        public TransferenciaTests(DatabaseFixture db)
        {
            this.db = db;
            if (ftpFixture != db)
            {
                ftpRoot = Path.Combine(db.DataDir, "ftp");
                // The remote tree the services use: "7" is the current branch and "21" the first
                // branch set below, so entries, exits and sales land in folders named after them.
                foreach (string folder in new[] { "Entradas/7", "Salidas/7", "COMPC", "COMPD", "FACTR", "FACTF", "FACTD", "VentaBriletec/21" })
                    Directory.CreateDirectory(Path.Combine(ftpRoot, "CEDIS", "Transferencia", folder));
                // An unused port; the same helper later gives a port where nothing listens.
                ftpPort = DatabaseFixture.FreePort();
                // Runs the Python pyftpdlib server as a child process, bound to the loopback
                // address, with write permission and ftpRoot as its home directory.
                db.Start("/usr/bin/python3", string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"{1}\" -u FTP_USER -P FTP_PASSWORD", ftpPort, ftpRoot), null, ftpPort);
                ftpFixture = db;
            }
            // Set on every instance, because Dispose resets it after each test.
            AppConfig.UrlFtp = string.Format("ftp://127.0.0.1:{0}/CEDIS/", ftpPort);
            sucursales = db.Rows("SELECT SucursalActual, Sucursal1, Sucursal2, Sucursal3 FROM datos_empresa").Single();
            // Branch 7 is the one that uploads, and 21 is the only other branch listed.
            db.Exec("UPDATE datos_empresa SET SucursalActual='7', Sucursal1='21', Sucursal2=NULL, Sucursal3=NULL");
        }

        public void Dispose()
        {
            AppConfig.UrlFtp = url;
            // The readers leave their downloaded copies in the application folder.
            foreach (string name in new[] { "Salida0.xml", "3CompD501.xml", "3CompD502.xml", "3CompC140601.xml", "3FactR140602.xml", "3FactF140603.xml", "3FactD140604.xml", "3CompC88004.xml", "Venta901.xml", "Venta902.xml" })
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
            db.Exec("UPDATE datos_empresa SET SucursalActual=@a, Sucursal1=@s1, Sucursal2=@s2, Sucursal3=@s3",
                DatabaseFixture.P("@a", sucursales["SucursalActual"]), DatabaseFixture.P("@s1", sucursales["Sucursal1"]),
                DatabaseFixture.P("@s2", sucursales["Sucursal2"]), DatabaseFixture.P("@s3", sucursales["Sucursal3"]));
        }

        /// <summary>
        /// Maps a remote path to its file on disk under the server's root, so tests can check
        /// uploads and deletions without an FTP client.
        /// </summary>
        private string Remote(string path)
        {
            return Path.Combine(ftpRoot, "CEDIS", "Transferencia", path);
        }

        [Fact]
        public void DayEntriesAreUploadedToTheBranchFolder()
        {
            Articulo("TRF-E1");
            Articulo("TRF-E2");
            // The open purchases TRFC1 and TRFC2 give TRF-E1 4 + 6 = 10 and TRF-E2 2; TRFC3 has
            // status "C" and its 100 must not be counted.
            Compra("TRFC1", "O", Tuple.Create("TRF-E1", 4f), Tuple.Create("TRF-E2", 2f));
            Compra("TRFC2", "O", Tuple.Create("TRF-E1", 6f));
            Compra("TRFC3", "C", Tuple.Create("TRF-E2", 100f));

            // Uploads the entries of the single day Dia.
            Assert.True(TransferenciaEntradasServices.getInstance().upload(Dia, Dia));

            // The file goes under the current branch's folder.
            Assert.True(File.Exists(Remote("Entradas/7/Entrada0.xml")));
            // Read back from the FTP server, not from the local file.
            DiaEntrada entrada = new FtpDiaEntradaRepository().getAll().Single();
            Assert.Equal("7", entrada.NumeroSucursal);
            // Format is article:quantity:warehouse; the warehouse 12 comes from NUM_ALM of the
            // purchase lines.
            Assert.Equal(new[] { "TRF-E1:10:12", "TRF-E2:2:12" },
                entrada.Productos.OrderBy(p => p.CVE_ART).Select(p => p.CVE_ART + ":" + p.CANT + ":" + p.NumeroAlmacen));
            Assert.All(entrada.Productos, p => Assert.Equal("7", p.NumeroSucursal));

            // Cleared so that only the rows written by save are counted.
            db.Exec("DELETE FROM ENTR WHERE CVE_ART LIKE 'TRF-E%'");
            Assert.True(new SqlDiaEntradaRepository(null).save(entrada));
            var rows = db.Rows("SELECT * FROM ENTR WHERE CVE_ART LIKE 'TRF-E%' ORDER BY CVE_ART");
            Assert.Equal(new[] { "7:12:TRF-E1:10", "7:12:TRF-E2:2" },
                rows.Select(r => r["NumeroSucursal"] + ":" + r["NumeroAlmacen"] + ":" + r["CVE_ART"] + ":" + r["CANT"]));
            // Rows are dated with the day they are saved, not the day of the purchases.
            Assert.All(rows, r => Assert.Equal(DateTime.Today, Convert.ToDateTime(r["Fecha"]).Date));
        }

        [Fact]
        public void DayExitsMergeRemissionsAndInvoicesAndAreSaved()
        {
            // One remission and one invoice on the same day share the article TRF-S1.
            Documento("FACTR01", "TRFR1", Tuple.Create("TRF-S1", 2f));
            Documento("FACTF01", "TRFF1", Tuple.Create("TRF-S1", 3f), Tuple.Create("TRF-S2", 1f));

            Assert.True(TransferenciaSalidasServices.getInstance().upload(Dia, Dia));

            DiaSalida salida = new FtpDiaSalidaRepository().getAll().Single();
            Assert.Equal("7", salida.NumeroSucursal);
            // TRF-S1 merges 2 from the remission and 3 from the invoice into 5.
            Assert.Equal(new[] { "TRF-S1:5:12", "TRF-S2:1:12" },
                salida.Productos.OrderBy(p => p.CVE_ART).Select(p => p.CVE_ART + ":" + p.CANT + ":" + p.NumeroAlmacen));

            // Cleared first, under the table name as it stands, so only the saved rows are read.
            db.Exec("DELETE FROM sALI WHERE CVE_ART LIKE 'TRF-S%'");
            Assert.True(new SqlDiaSalidaRepository(null).save(salida));
            var rows = db.Rows("SELECT * FROM sALI WHERE CVE_ART LIKE 'TRF-S%' ORDER BY CVE_ART");
            Assert.Equal(new[] { "7:12:TRF-S1:5", "7:12:TRF-S2:1" },
                rows.Select(r => r["NumeroSucursal"] + ":" + r["NumeroAlmacen"] + ":" + r["CVE_ART"] + ":" + r["CANT"]));
        }

        [Fact]
        public void ReceivedReturnsAreImportedAndRemovedFromFtp()
        {
            // Stock starts at 10 and 5, and the return takes 3 and 1.
            Existencia("TRF-D1", 10);
            Existencia("TRF-D2", 5);
            XmlCompD devolucion = Devolucion("TRFD1", 501, Tuple.Create("TRF-D1", 3f), Tuple.Create("TRF-D2", 1f));

            Assert.True(RecepcionTransferenciaServices.getInstance().import());

            // The header keeps the document UUID, and each line's PAR_UUID is its line number
            // followed by that UUID.
            var header = db.Rows("SELECT * FROM COMPDERP WHERE CVE_DOC='TRFD1'").Single();
            Assert.Equal(devolucion.UUID, header["DUUID"]);
            Assert.Equal(new[] { "1" + devolucion.UUID + ":TRF-D1", "2" + devolucion.UUID + ":TRF-D2" },
                db.Rows("SELECT * FROM PAR_COMPDERP WHERE CVE_DOC='TRFD1' ORDER BY NUM_PAR").Select(r => r["PAR_UUID"] + ":" + r["CVE_ART"]));
            // 10 − 3 = 7 and 5 − 1 = 4, so a return to the supplier takes stock out.
            Assert.Equal(7.0, Existencia("TRF-D1"));
            Assert.Equal(4.0, Existencia("TRF-D2"));
            // One kardex row per line.
            Assert.Equal(2L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM MINVEERP WHERE REFER='TRFD1'")));
            // An imported file is deleted from the server.
            Assert.False(File.Exists(Remote("COMPD/3CompD501.xml")));
        }

        [Fact]
        public void ReceivedPurchasesRemissionsInvoicesAndInvoiceReturnsAreImported()
        {
            // One document of each type, built by the branch services' factories, then written and
            // uploaded as those services do. Folio 14060n, article TRF-In, 10 in stock.
            var cliente = new ClienteSae { CLAVE = "CLI1", RFC = "XAXX010101000" };
            var vendedor = new VEND { CVE_VEND = "1" };
            // The same control object, customer and seller feed each of the three sales factories.
            var control = new TblControlFACTF();
            var uuids = new List<string>();
            // Leftovers from earlier runs for folios 140601 to 140604 are removed from every table
            // the import writes, so each check below finds exactly one row.
            for (int n = 1; n <= 4; n++)
            {
                Existencia("TRF-I" + n, 10);
                foreach (string t in new[] { "COMPC", "PAR_COMPC", "FACTR", "PAR_FACTR", "FACTFERP", "PAR_FACTFERP", "FACTDERP", "PAR_FACTDERP" })
                    db.Exec("DELETE FROM " + t + " WHERE CVE_DOC=@d", DatabaseFixture.P("@d", "14060" + n));
                db.Exec("DELETE FROM MINVEERP WHERE REFER=@d", DatabaseFixture.P("@d", "14060" + n));
            }
            var compraSae = new AltaCompraSae { Folio = "140601", ClaveProveedor = "PROV1" };
            // The 12 passed to the factories is the warehouse that the lines are expected to keep
            // as NUM_ALM after import.
            var compra = new XmlCompC { Header = FactoryCompraServices.getCompC(compraSae, 12) };
            compra.Partidas.Add(FactoryCompraServices.getParCompc(new AltaCompraSae_Partida { FolioCompra = "140601", IndexPartida = 1, Producto = "TRF-I1", Cantidad = 3, UnidadMedida = "pz", TipoProducto = "P" }, new IMPU(), 12));
            compra.Minves.Add(Kardex("140601", "TRF-I1", 3));
            // All four documents get the same argument; the UUID that results is kept to compare
            // with the imported rows.
            compra.setUUID("3");
            uuids.Add(compra.UUID);
            // Written locally, uploaded to the folder PathsFtp gives for purchases, and the local
            // copy deleted.
            Subir(new XmlCompCRepository().save, compra, PathsFtp.getPathCompraService());

            var remisionSae = new AltaFacturaRemisionSae { Folio = "140602", NumeroAlmacen = 12, TipoVenta = new TipoVenta { Clave = 1 } };
            remisionSae.setCliente(cliente);
            remisionSae.setVendedor(vendedor);
            var remision = new XmlFactR { Header = FactoryFacturaRemisionService.getFACTR(remisionSae, control, 0, Dia) };
            remision.Partidas.Add(FactoryFacturaRemisionService.getPartFactR(remisionSae, new AltaFacturaRemisionSae_Partida { NumPartida = 1, Producto = "TRF-I2", Cantidad = 2, Unidad = "pz", TipoProd = "P" }, null, new IMPU(), 0, 1, 12));
            remision.Minves.Add(Kardex("140602", "TRF-I2", 2));
            remision.setUUID("3");
            uuids.Add(remision.UUID);
            Subir(new XmlFactRRepository().save, remision, PathsFtp.getPathRemisionService());

            var facturaSae = new AltaFacturaSae { Folio = "140603", NumeroAlmacen = 12, TipoVenta = new TipoVenta { Clave = 1 }, TipoFactura = "Factura" };
            facturaSae.setCliente(cliente);
            facturaSae.setVendedor(vendedor);
            var factura = new XmlFactF { Header = FactoryFacturaService.getFACTF(facturaSae, control, 0, Dia) };
            factura.Partidas.Add(FactoryFacturaService.getPartFactF(facturaSae, new AltaFacturaSae_Partida { IndexPartida = 1, Producto = "TRF-I3", Cantidad = 1, Unidad = "pz", TipoProd = "P", NumeroAlmacen = 12 }, null, 0, 1, new IMPU()));
            factura.Minves.Add(Kardex("140603", "TRF-I3", 1));
            factura.setUUID("3");
            uuids.Add(factura.UUID);
            Subir(new XmlFactFRepository().save, factura, PathsFtp.getPathFacturaService());

            var devolucionSae = new AltaFacturaDevolucionSae { Folio = "140604", TipoVenta = new TipoVenta { Clave = 1 }, TipoFactura = "Factura" };
            devolucionSae.setCliente(cliente);
            devolucionSae.setVendedor(vendedor);
            var devolucion = new XmlFactD { Header = FactoryFacturaDevolucionService.getFACTD(devolucionSae, control, 0, 12) };
            devolucion.Partidas.Add(FactoryFacturaDevolucionService.getPartFactD(devolucionSae, new AltaFacturaDevolucionSae_Partida { IndexPartida = 1, Producto = "TRF-I4", Cantidad = 4, Unidad = "pz", TipoProd = "P" }, null, new IMPU(), 0, 1, 12));
            devolucion.Minves.Add(Kardex("140604", "TRF-I4", 4));
            devolucion.setUUID("3");
            uuids.Add(devolucion.UUID);
            // Unlike the other folders, the invoice return path takes an argument, here the same
            // "3" given to setUUID.
            Subir(new XmlFactDRepository().save, devolucion, PathsFtp.getPathFacturaDevolucionService("3"));

            Assert.True(RecepcionTransferenciaServices.getInstance().import());

            // For each document type: the table, its UUID column and the kind part of the file
            // name.
            var tablas = new[] { new[] { "COMPC", "UUID", "CompC" }, new[] { "FACTR", "RUUID", "FactR" }, new[] { "FACTFERP", "FUUID", "FactF" }, new[] { "FACTDERP", "DUUID", "FactD" } };
            for (int i = 0; i < 4; i++)
            {
                string folio = "14060" + (i + 1), uuid = uuids[i];
                string[] t = tablas[i];
                Assert.Equal(uuid, db.Scalar("SELECT " + t[1] + " FROM " + t[0] + " WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio)));
                // Each document has one line, with PAR_UUID "1" plus the UUID, its article and
                // warehouse 12.
                Assert.Equal("1" + uuid + ":TRF-I" + (i + 1) + ":12", db.Rows("SELECT * FROM PAR_" + t[0] + " WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio))
                    .Select(r => r["PAR_UUID"] + ":" + r["CVE_ART"] + ":" + r["NUM_ALM"]).Single());
                Assert.Equal(1L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM MINVEERP WHERE REFER=@d", DatabaseFixture.P("@d", folio))));
                // The remote file name is the first five letters of the table as folder, then "3",
                // the kind and the folio, for example COMPC/3CompC140601.xml, and it must be gone
                // after import.
                Assert.False(File.Exists(Remote(t[0].Substring(0, 5) + "/3" + t[2] + folio + ".xml")));
            }
            // The remission line's APL_MAN_IMP is its own (0), not its APL_MAN_IEPS (null).
            Assert.Equal((object)0, db.Scalar("SELECT APL_MAN_IMP FROM PAR_FACTR WHERE CVE_DOC='140602'"));
            // Purchases and invoice returns add to the stock; remissions and invoices take from it.
            Assert.Equal(new[] { 13.0, 8.0, 9.0, 14.0 }, new[] { 1, 2, 3, 4 }.Select(n => Existencia("TRF-I" + n)));
        }

        /// <summary>
        /// Matches the save(xml, out path) method of the XML repositories, so Subir accepts any of
        /// them.
        /// </summary>
        private delegate bool Escritor<T>(T xml, out string path);

        /// <summary>
        /// Writes the document locally, uploads the file to the given remote folder, then deletes
        /// the local copy; the first two steps are asserted to succeed.
        /// </summary>
        private void Subir<T>(Escritor<T> save, T xml, string folder)
        {
            string path;
            Assert.True(save(xml, out path));
            Assert.True(new FtpDocumentoRepository().upload(path, folder));
            File.Delete(path);
        }

        /// <summary>
        /// A movement with sign +1 in warehouse 12 that refers to the folio; all four document
        /// types here use the same concept and sign.
        /// </summary>
        private static KardexSae7 Kardex(string folio, string clave, float cant)
        {
            return new KardexSae7 { CVE_ART = clave, ALMACEN = 12, CVE_CPTO = 1, REFER = folio, CANT = cant, SIGNO = 1 };
        }

        [Fact]
        public void FailingLineRollsBackTheImportAndKeepsTheFile()
        {
            Existencia("TRF-D3", 10);
            // TRF-D9 is removed from the warehouse table, so the return's second line has no
            // article and fails.
            db.Exec("DELETE FROM INVEERP12 WHERE CVE_ART='TRF-D9'");
            // A good purchase is imported first, then the return with an unknown article fails.
            db.Exec("DELETE FROM COMPC WHERE CVE_DOC='88004'");
            var compra = new XmlCompC { Header = FactoryCompraServices.getCompC(new AltaCompraSae { Folio = "88004", ClaveProveedor = "PROV1" }, 12) };
            compra.Partidas.Add(FactoryCompraServices.getParCompc(new AltaCompraSae_Partida { FolioCompra = "88004", IndexPartida = 1, Producto = "TRF-D3", Cantidad = 2, UnidadMedida = "pz", TipoProducto = "P" }, new IMPU(), 12));
            compra.Minves.Add(Kardex("88004", "TRF-D3", 2));
            compra.setUUID("3");
            Subir(new XmlCompCRepository().save, compra, PathsFtp.getPathCompraService());
            // Both files are now on the server: purchase 88004 and return TRFD2.
            Devolucion("TRFD2", 502, Tuple.Create("TRF-D3", 3f), Tuple.Create("TRF-D9", 1f));
            try
            {
                Assert.False(RecepcionTransferenciaServices.getInstance().import());

                // The purchase imported before the failure is gone too, so the import of both
                // documents is undone as a whole.
                Assert.Equal(0L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM COMPC WHERE CVE_DOC='88004'")));
                Assert.Equal(0L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM COMPDERP WHERE CVE_DOC='TRFD2'")));
                Assert.Equal(0L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM PAR_COMPDERP WHERE CVE_DOC='TRFD2'")));
                // Stock is back at 10 because the purchase's +2 and the return's −3 were both
                // undone.
                Assert.Equal(10.0, Existencia("TRF-D3"));
                // Both files stay on the server after the failed import.
                Assert.True(File.Exists(Remote("COMPC/3CompC88004.xml")));
                Assert.True(File.Exists(Remote("COMPD/3CompD502.xml")));
            }
            finally
            {
                // Deleted here so imports in later tests do not pick them up.
                File.Delete(Remote("COMPC/3CompC88004.xml"));
                File.Delete(Remote("COMPD/3CompD502.xml"));
            }
        }

        [Fact]
        public void PointOfSaleSalesAreUploadedDownloadedAndSaved()
        {
            TransferenciaVentaBriletecServices service = TransferenciaVentaBriletecServices.getInstance();
            // Branch 21 is Sucursal1, whose folder the constructor created.
            var venta = new VentaBriletec { Id = 901, UUID = "TRF-901", Date = Dia, NumeroSucursal = "21" };
            venta.Productos.Add(new VentaBriletec_Producto { NumeroSucursal = "21", NumeroAlmacen = 12, CVE_ART = "TRF-V1", DESCR = "Pan", UNI_MED = "pz", CVE_ESQIMPU = 1, CANT = 2 });
            venta.Productos.Add(new VentaBriletec_Producto { NumeroSucursal = "21", NumeroAlmacen = 12, CVE_ART = "TRF-V2", DESCR = "Leche", UNI_MED = "lt", CVE_ESQIMPU = 1, CANT = 1.5f });
            try
            {
                Assert.True(service.upload(venta));
                Assert.True(File.Exists(Remote("VentaBriletec/21/Venta901.xml")));
                // The upload removes its local copy.
                Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Venta901.xml")));
                // A malformed file next to the good one; download returns exactly one sale, so the
                // bad file is skipped.
                File.WriteAllText(Remote("VentaBriletec/21/Venta902.xml"), "no es xml");

                VentaBriletec leida = service.download().Single();
                Assert.Equal("TRF-901", leida.UUID);
                Assert.Equal(2, leida.Productos.Count);

                db.Exec("DELETE FROM VentasBriletec WHERE CVE_ART LIKE 'TRF-V%'");
                // One sale is saved, and the malformed file is not counted.
                Assert.Equal(1, service.downloadAndSave());
                // Quantities keep their decimals, as 1.5 for TRF-V2 shows.
                Assert.Equal(new[] { "21:12:TRF-V1:2", "21:12:TRF-V2:1.5" },
                    db.Rows("SELECT * FROM VentasBriletec WHERE CVE_ART LIKE 'TRF-V%' ORDER BY CVE_ART")
                        .Select(r => r["NumeroSucursal"] + ":" + r["NumeroAlmacen"] + ":" + r["CVE_ART"] + ":" + r["CANT"]));

                // A sale without lines or without a branch, or a server that does not answer, gives false.
                Assert.False(service.upload(new VentaBriletec { Id = 903, NumeroSucursal = "21" }));
                venta.NumeroSucursal = null;
                Assert.False(service.upload(venta));
                venta.NumeroSucursal = "21";
                // Points the URL at a port where nothing listens.
                AppConfig.UrlFtp = string.Format("ftp://127.0.0.1:{0}/CEDIS/", DatabaseFixture.FreePort());
                Assert.False(TransferenciaVentaBriletecServices.getInstance().upload(venta));
            }
            finally
            {
                File.Delete(Remote("VentaBriletec/21/Venta901.xml"));
                File.Delete(Remote("VentaBriletec/21/Venta902.xml"));
            }
        }

        /// <summary>
        /// Clears earlier rows of the folio, then builds a supplier return with one line and one
        /// movement (concept 4, sign −1) per tuple; numero becomes FOLIO and appears in the file
        /// name, as in 3CompD501.xml for 501.
        /// </summary>
        private XmlCompD Devolucion(string folio, int numero, params Tuple<string, float>[] partidas)
        {
            db.Exec("DELETE FROM COMPDERP WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio));
            db.Exec("DELETE FROM PAR_COMPDERP WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio));
            db.Exec("DELETE FROM MINVEERP WHERE REFER=@d", DatabaseFixture.P("@d", folio));
            var xml = new XmlCompD { Header = new COMPD { CVE_DOC = folio, FOLIO = numero, CVE_CLPV = "PROV1", NUM_ALMA = 12 } };
            // The UUID produced here is what the import must keep as DUUID.
            xml.setUUID("3");
            int par = 0;
            foreach (var p in partidas)
            {
                // NUM_PAR counts from 1 in tuple order.
                xml.Partidas.Add(new PAR_COMPD { CVE_DOC = folio, NUM_PAR = ++par, CVE_ART = p.Item1, CANT = p.Item2, NUM_ALM = 12, ACT_INV = "S", UNI_VENTA = "pz", TIPO_ELEM = "N", TIPO_PROD = "P", MAN_IEPS = "N" });
                xml.Minves.Add(new KardexSae7 { CVE_ART = p.Item1, ALMACEN = 12, CVE_CPTO = 4, REFER = folio, CANT = p.Item2, SIGNO = -1 });
            }
            // Written and uploaded as a branch does, into the folder PathsFtp names.
            var xmlRepository = new XmlCompDRepository();
            string path;
            Assert.True(xmlRepository.save(xml, out path));
            Assert.True(new FtpDocumentoRepository().upload(path, PathsFtp.getPathCompraDevolucionService()));
            // The local copy is deleted through the repository once it has been uploaded.
            xmlRepository.delete(path);
            return xml;
        }

        /// <summary>
        /// Sets the stock in INVEERP12, the warehouse table that the imports change.
        /// </summary>
        private void Existencia(string clave, float exist)
        {
            db.Exec("DELETE FROM INVEERP12 WHERE CVE_ART=@c", DatabaseFixture.P("@c", clave));
            db.Exec("INSERT INTO INVEERP12 (CVE_ART, DESCR, EXIST) VALUES (@c, 'Articulo', @e)", DatabaseFixture.P("@c", clave), DatabaseFixture.P("@e", exist));
        }

        private double Existencia(string clave)
        {
            return Convert.ToDouble(db.Scalar("SELECT EXIST FROM INVEERP12 WHERE CVE_ART=@c", DatabaseFixture.P("@c", clave)));
        }

        /// <summary>
        /// Seeds a sales document under the Sae prefix with TIP_DOC 'F' and status "E", dated 10:00
        /// on Dia so it falls inside the upload range, with one line per tuple in warehouse 12.
        /// </summary>
        private void Documento(string tabla, string folio, params Tuple<string, float>[] partidas)
        {
            db.Exec("DELETE FROM " + Sae + tabla + " WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio));
            db.Exec("DELETE FROM " + Sae + "PAR_" + tabla + " WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio));
            db.Exec("INSERT INTO " + Sae + tabla + " (TIP_DOC, CVE_DOC, CVE_CLPV, STATUS, FECHAELAB, FECHA_DOC, CAN_TOT, IMPORTE) VALUES ('F', @d, 'CLI1', 'E', @f, @f, 0, 0)",
                DatabaseFixture.P("@d", folio), DatabaseFixture.P("@f", Dia.AddHours(10)));
            int par = 0;
            foreach (var p in partidas)
                db.Exec("INSERT INTO " + Sae + "PAR_" + tabla + " (CVE_DOC, NUM_PAR, CVE_ART, CANT, NUM_ALM, UNI_VENTA, CVE_ESQ, DESCR_ART) VALUES (@d, @n, @a, @c, 12, 'pz', 1, 'Articulo')",
                    DatabaseFixture.P("@d", folio), DatabaseFixture.P("@n", ++par), DatabaseFixture.P("@a", p.Item1), DatabaseFixture.P("@c", p.Item2));
        }

        /// <summary>
        /// An article with no stock, so the uploaded quantities come only from purchase lines.
        /// </summary>
        private void Articulo(string clave)
        {
            db.Exec("DELETE FROM " + Sae + "INVE01 WHERE CVE_ART=@c", DatabaseFixture.P("@c", clave));
            db.Exec("INSERT INTO " + Sae + "INVE01 (CVE_ART, DESCR, UNI_MED, TIPO_ELE, EXIST) VALUES (@c, 'Articulo', 'pz', 'P', 0)", DatabaseFixture.P("@c", clave));
        }

        /// <summary>
        /// Seeds a purchase with the given status, dated on Dia, with lines numbered from 1 in
        /// warehouse 12 and zero totals.
        /// </summary>
        private void Compra(string folio, string status, params Tuple<string, float>[] partidas)
        {
            db.Exec("DELETE FROM " + Sae + "COMPC01 WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio));
            db.Exec("DELETE FROM " + Sae + "PAR_COMPC01 WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio));
            db.Exec("INSERT INTO " + Sae + "COMPC01 (TIP_DOC, CVE_DOC, STATUS, FECHAELAB, CAN_TOT, IMPORTE) VALUES ('c', @d, @s, @f, 0, 0)",
                DatabaseFixture.P("@d", folio), DatabaseFixture.P("@s", status), DatabaseFixture.P("@f", Dia.AddHours(10)));
            int par = 0;
            foreach (var p in partidas)
                db.Exec("INSERT INTO " + Sae + "PAR_COMPC01 (CVE_DOC, NUM_PAR, CVE_ART, CANT, NUM_ALM, UNI_VENTA, CVE_ESQ, DESCR_ART, TOT_PARTIDA) VALUES (@d, @n, @a, @c, 12, 'pz', 1, 'Articulo', 0)",
                    DatabaseFixture.P("@d", folio), DatabaseFixture.P("@n", ++par), DatabaseFixture.P("@a", p.Item1), DatabaseFixture.P("@c", p.Item2));
        }
    }
}
