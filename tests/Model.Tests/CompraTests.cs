/*
 * Drives purchases and purchase returns end to end through CompraServices and
 * CompraDevolucionService, then checks the SAE tables they write: folios, control counters,
 * headers and lines, notes, payables in PAGA_M and PAGA_DET, kardex rows in MINVE, stock and
 * average cost in INVE and MULT, order links, and the program's history tables. Each saved
 * document is read back through the repositories and cancelled, and the cancel must restore stock,
 * links and payables. The failure tests check that a rejected save or cancel leaves counters and
 * rows untouched and reports through LOG_ERRORES. The remote tests make the database a branch and
 * follow payables into the linked central database and CachePAGA_M.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class CompraTests
    {
        /// <summary>
        /// The SAE database name is written out here, where CatalogoTests takes it from the
        /// fixture.
        /// </summary>
        private const string S = "SAE70Empre01.dbo.";
        private readonly DatabaseFixture db;

        /// <summary>
        /// Runs before each test, because xUnit builds a new instance per test. Every insert is
        /// guarded by NOT EXISTS, so rows that already exist keep their values and only missing
        /// ones start at 0.
        /// </summary>
        public CompraTests(DatabaseFixture db)
        {
            this.db = db;
            // Counters 32, 44, 55 and 57 are seeded so that each one has a row. The purchase test
            // measures counter 44 against the number of kardex lines.
            foreach (int id in new[] { 32, 44, 55, 57 })
                db.Exec("INSERT INTO " + S + "TBLCONTROL01 (ID_TABLA, ULT_CVE) SELECT @id, 0 WHERE NOT EXISTS (SELECT 1 FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=@id)", DatabaseFixture.P("@id", id));
            // Folio rows for purchases ('c') and returns ('d'). Each saved document takes the next
            // number from its row.
            foreach (string tip in new[] { "c", "d" })
                db.Exec("INSERT INTO " + S + "FOLIOSC01 (TIP_DOC, ULT_DOC) SELECT @t, 0 WHERE NOT EXISTS (SELECT 1 FROM " + S + "FOLIOSC01 WHERE TIP_DOC=@t)", DatabaseFixture.P("@t", tip));
            // Scheme 81 has only IMPUESTO4, at 16. Partida uses it unless it is given another
            // scheme.
            db.Exec("INSERT INTO " + S + "IMPU01 (CVE_ESQIMPU, IMPUESTO1, IMPUESTO2, IMPUESTO3, IMPUESTO4, IMP1APLICA, IMP2APLICA, IMP3APLICA, IMP4APLICA) SELECT 81, 0, 0, 0, 16, 6, 6, 6, 6 WHERE NOT EXISTS (SELECT 1 FROM " + S + "IMPU01 WHERE CVE_ESQIMPU=81)");
        }

        /// <summary>Article with stock 8 at average cost 10 (and its MULT row in warehouse 1).</summary>
        private void Articulo(string clave)
        {
            // The matching MULT01 row puts all 8 units in warehouse 1. Tests change it where they
            // need the warehouse and the total to differ.
            db.Exec("INSERT INTO " + S + "INVE01 (CVE_ART, DESCR, EXIST, COSTO_PROM, ULT_COSTO, TIPO_ELE, CVE_ESQIMPU) VALUES (@c, 'Articulo', 8, 10, 10, 'P', 81)", DatabaseFixture.P("@c", clave));
            db.Exec("INSERT INTO " + S + "MULT01 (CVE_ART, CVE_ALM, STATUS, EXIST) VALUES (@c, 1, 'A', 8)", DatabaseFixture.P("@c", clave));
        }

        /// <summary>
        /// Builds an unsaved purchase from supplier CMPPROV with 30 credit days. The lines are
        /// added in the order given.
        /// </summary>
        private static AltaCompraSae Compra(params AltaCompraSae_Partida[] partidas)
        {
            var compra = new AltaCompraSae { ReferenciaProveedor = "FAC-1" };
            compra.setProveedor(new Proveedor { Clave = "CMPPROV", Nombre = "Proveedor", Rfc = "XAXX010101000", DiasCred = 30 });
            foreach (var p in partidas) compra.Partidas.Add(p);
            return compra;
        }

        /// <summary>
        /// Cost and unit price are equal, VAT is 16 and the warehouse is 1, so a line's amount is
        /// cantidad × costo × 1.16.
        /// </summary>
        private static AltaCompraSae_Partida Partida(string producto, float cantidad, float costo, int esquema = 81)
        {
            return new AltaCompraSae_Partida { Producto = producto, Cantidad = cantidad, CostoPorUnidad = costo, PrecioUnitario = costo, Esquema = esquema, Iva = 16, UnidadMedida = "pz", NumeroAlmacen = 1 };
        }

        private float Num(string sql, params object[] args)
        {
            var ps = new List<System.Data.SqlClient.SqlParameter>();
            for (int i = 0; i < args.Length; i++) ps.Add(DatabaseFixture.P("@p" + i, args[i]));
            return Convert.ToSingle(db.Scalar(sql, ps.ToArray()) ?? 0f);
        }

        [Fact]
        public void PurchaseIsSavedAndCancelled()
        {
            Articulo("CMP-A");
            Articulo("CMP-B");
            // Warehouse 1 holds 5 of the 8.
            db.Exec("UPDATE " + S + "MULT01 SET EXIST = 5 WHERE CVE_ART='CMP-A'");
            // An open order (status and link both 'O'). Its one line has 5 units of CMP-A pending
            // in PXR, and its TIPO_ORDEN row is marked SURTIDA. The key is padded to twenty
            // characters, as the document key column holds it.
            db.Exec("INSERT INTO " + S + "COMPO01 (TIP_DOC, CVE_DOC, STATUS, ENLAZADO) VALUES ('o', '             CMPO901', 'O', 'O')");
            db.Exec("INSERT INTO " + S + "PAR_COMPO01 (CVE_DOC, NUM_PAR, CVE_ART, CANT, PXR) VALUES ('             CMPO901', 1, 'CMP-A', 5, 5)");
            db.Exec("INSERT INTO TIPO_ORDEN (ORDEN_SAE, ESTATUS) VALUES ('CMPO901', 'SURTIDA')");
            // Multi-warehouse is turned on for this test only; the finally block turns it off
            // again.
            string config = "UPDATE datos_empresa SET MultialmacenActivado=@m";
            db.Exec(config, DatabaseFixture.P("@m", 1));
            try
            {
                // Folio and kardex counter before the save, used to check how far each one
                // advances.
                float folio = Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='c'");
                float movimiento = Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=44");
                var linea = Partida("CMP-A", 2, 15);
                linea.FolioOrden = "CMPO901";
                linea.NumPartida = 1;
                linea.Observacion.Content = "caja dañada";
                var compra = Compra(linea, Partida("CMP-B", 4, 10));
                compra.Observacion.Content = "entrega parcial";
                compra.FechaPag = new DateTime(2027, 1, 3);   // day and month both 12 or less: read day first

                CompraServices service = CompraServices.getInstance();
                // LOG_ERRORES is passed as the failure message, so a failed save shows the
                // service's errors.
                Assert.True(service.save(compra), service.LOG_ERRORES);
                string cve = compra.Folio;
                // One document takes one folio, and COMPC01.FOLIO holds that same number. The
                // kardex counter moves by 2, one for each line.
                Assert.Equal(folio + 1, Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='c'"));
                Assert.Equal(movimiento + 2, Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=44"));
                var compc = db.Rows("SELECT * FROM " + S + "COMPC01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", cve))[0];
                Assert.Equal(folio + 1, Convert.ToSingle(compc["FOLIO"]));
                // The amount is the lines plus VAT: (2 × 15 + 4 × 10) × 1.16 = 70 × 1.16 = 81.2.
                Assert.Equal(81.2, Convert.ToDouble(compc["IMPORTE"]), 2);
                // The header note is written to OBS_DOCC01 under the header's CVE_OBS.
                Assert.Equal("entrega parcial", db.Scalar("SELECT STR_OBS FROM " + S + "OBS_DOCC01 WHERE CVE_OBS=@p0", DatabaseFixture.P("@p0", compc["CVE_OBS"])));
                // One free-field row for the header and one for each line.
                Assert.Equal(1f, Num("SELECT COUNT(*) FROM " + S + "COMPC_CLIB01 WHERE CLAVE_DOC=@p0", cve));
                Assert.Equal(2f, Num("SELECT COUNT(*) FROM " + S + "PAR_COMPC_CLIB01 WHERE CLAVE_DOC=@p0", cve));
                Assert.Equal(2f, Num("SELECT COUNT(*) FROM " + S + "PAR_COMPC01 WHERE CVE_DOC=@p0", cve));
                // The payable is a concept 1 row in PAGA_M for the supplier, with the document
                // amount. Its due date and the header's FECHA_PAG both equal the FechaPag that was
                // given.
                Assert.Equal(81.2f, Num("SELECT IMPORTE FROM " + S + "PAGA_M01 WHERE DOCTO=@p0 AND NUM_CPTO=1 AND CVE_PROV='CMPPROV'", cve), 2);
                Assert.Equal(compra.FechaPag, Convert.ToDateTime(compc["FECHA_PAG"]));
                Assert.Equal(compra.FechaPag, Convert.ToDateTime(db.Scalar("SELECT FECHA_VENC FROM " + S + "PAGA_M01 WHERE DOCTO=@p0 AND NUM_CPTO=1", DatabaseFixture.P("@p0", cve))));
                // PagaMInserted keeps the PAGA_M row that was just written. CompraRemoteServices
                // takes it in the remote tests.
                Assert.Equal(cve, service.PagaMInserted.REFER);
                // FechaRec, read back through the purchase repository, matches the stored
                // FECHA_REC.
                Assert.Equal(Convert.ToDateTime(compc["FECHA_REC"]), new Model.Concrete.SqlAltaCompraSaeRepository().getByFolioDocumento(cve).FechaRec);
                // Kardex: stock 8 -> 10, average cost (8*10 + 2*15) / 10 = 11; its note is the kardex one.
                var kardex = db.Rows("SELECT * FROM " + S + "MINVE01 WHERE REFER=@p0 AND CVE_ART='CMP-A'", DatabaseFixture.P("@p0", cve))[0];
                // The kardex row carries the stock and average cost after the movement.
                Assert.Equal(10.0, Convert.ToDouble(kardex["EXISTENCIA"]));
                Assert.Equal(11.0, Convert.ToDouble(kardex["COSTO_PROM_FIN"]));
                // The line note is written to OMINVE01 under the kardex row's CVE_OBS, not among
                // the document notes.
                Assert.Equal("caja dañada", db.Scalar("SELECT STR_OBS FROM " + S + "OMINVE01 WHERE CVE_OBS=@p0", DatabaseFixture.P("@p0", kardex["CVE_OBS"])));
                Assert.Equal(10f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMP-A'"));
                Assert.Equal(11f, Num("SELECT COSTO_PROM FROM " + S + "INVE01 WHERE CVE_ART='CMP-A'"));
                // CMP-B goes from 8 to 8 + 4 = 12.
                Assert.Equal(12f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMP-B'"));
                // With multi-warehouse on, warehouse 1 goes from 5 to 5 + 2 = 7.
                Assert.Equal(7f, Num("SELECT EXIST FROM " + S + "MULT01 WHERE CVE_ART='CMP-A' AND CVE_ALM=1"));
                // The order line's pending quantity drops from 5 to 5 − 2 = 3, and the order
                // becomes partly linked, 'P'.
                Assert.Equal(3f, Num("SELECT PXR FROM " + S + "PAR_COMPO01 WHERE CVE_DOC='             CMPO901'"));
                Assert.Equal("P", db.Scalar("SELECT ENLAZADO FROM " + S + "COMPO01 WHERE CVE_DOC='             CMPO901'"));
                // Two link rows join purchase and order, one in each direction.
                Assert.Equal(2f, Num("SELECT COUNT(*) FROM " + S + "DOCTOSIGC01 WHERE (CVE_DOC=@p0 AND TIP_DOC_E='o') OR (CVE_DOC_E=@p0 AND TIP_DOC='o')", cve));
                // HistorialInve mirrors the new stock, and HistorialMinve holds the kardex line of
                // CMP-B.
                Assert.Equal(10f, Num("SELECT EXIST FROM HistorialInve WHERE CVE_ART='CMP-A'"));
                Assert.Equal(1f, Num("SELECT COUNT(*) FROM HistorialMinve WHERE REFER=@p0 AND CVE_ART='CMP-B'", cve));

                // Cancel, with the document read back from the tables as the front end does.
                var leida = new AltaCompraSae();
                // copyFrom takes the stored COMPC row and the supplier, and the lines are rebuilt
                // from PAR_COMPC. The cancel therefore works from what the tables hold, not from
                // the object that was saved.
                leida.copyFrom(new Model.ConcreteSae7.SqlCOMPCRepository().getComprasBy("CMPPROV").First(c => c.CVE_DOC == cve), compra.Proveedor);
                foreach (PAR_COMPC par in new Model.Concrete.SqlPAR_COMPCRepository().getBy(cve))
                    leida.Partidas.Add(AltaCompraSae_Partida.FromPartidaCOMPC(par));
                Assert.True(service.cancel(leida), service.LOG_ERRORES);
                Assert.Equal("C", db.Scalar("SELECT STATUS FROM " + S + "COMPC01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", cve)));
                // The cancel marks the header 'C' and deletes the PAGA_M payable.
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "PAGA_M01 WHERE DOCTO=@p0 AND CVE_PROV='CMPPROV'", cve));
                // The reversing kardex row uses concept 57 with sign −1, and points back to the
                // original movement through MOV_ENLAZADO.
                var reverso = db.Rows("SELECT * FROM " + S + "MINVE01 WHERE REFER=@p0 AND CVE_ART='CMP-A' AND CVE_CPTO=57", DatabaseFixture.P("@p0", cve))[0];
                Assert.Equal(-1, Convert.ToInt32(reverso["SIGNO"]));
                Assert.Equal(kardex["NUM_MOV"], reverso["MOV_ENLAZADO"]);
                // Everything returns to its earlier value: CMP-A stock 10 − 2 = 8 at average cost
                // 10, warehouse 1 back to 5, and CMP-B 12 − 4 = 8.
                Assert.Equal(8f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMP-A'"));
                Assert.Equal(5f, Num("SELECT EXIST FROM " + S + "MULT01 WHERE CVE_ART='CMP-A' AND CVE_ALM=1"));
                Assert.Equal(10f, Num("SELECT COSTO_PROM FROM " + S + "INVE01 WHERE CVE_ART='CMP-A'"));
                Assert.Equal(8f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMP-B'"));
                // The order line gets its 5 pending units back, the order link returns to 'O', and
                // TIPO_ORDEN goes from SURTIDA to Pendiente.
                Assert.Equal(5f, Num("SELECT PXR FROM " + S + "PAR_COMPO01 WHERE CVE_DOC='             CMPO901'"));
                Assert.Equal("O", db.Scalar("SELECT ENLAZADO FROM " + S + "COMPO01 WHERE CVE_DOC='             CMPO901'"));
                Assert.Equal("Pendiente", db.Scalar("SELECT ESTATUS FROM TIPO_ORDEN WHERE ORDEN_SAE='CMPO901'"));
                // One history row with concept 57 for each cancelled line.
                Assert.Equal(2f, Num("SELECT COUNT(*) FROM HistorialMinve WHERE REFER=@p0 AND CVE_CPTO=57 AND CVE_ART IN ('CMP-A', 'CMP-B')", cve));
            }
            finally
            {
                // Turns multi-warehouse off again, even when an assertion failed.
                db.Exec(config, DatabaseFixture.P("@m", 0));
            }
        }

        [Fact]
        public void PurchaseWithUnknownTaxSchemeWritesNothing()
        {
            Articulo("CMP-R");
            float folio = Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='c'");
            // The sum of all counters, so an advance of any single counter would show.
            float control = Num("SELECT SUM(ULT_CVE) FROM " + S + "TBLCONTROL01");
            // The first line is valid; the second names scheme 9999, which none of the inserts
            // here create.
            var compra = Compra(Partida("CMP-R", 2, 15), Partida("CMP-R", 1, 15, 9999));
            compra.ReferenciaProveedor = "FAC-ROLL";
            compra.Observacion.Content = "no debe quedar";

            CompraServices service = CompraServices.getInstance();
            // The save fails, and the error names the scheme. Although the first line is valid,
            // nothing of it remains: folio, counters, header, payable, note, kardex, stock and
            // history are all as they were.
            Assert.False(service.save(compra));
            Assert.Contains("9999", service.LOG_ERRORES);
            // After a failed save, PagaMInserted is null.
            Assert.Null(service.PagaMInserted);
            Assert.Equal(folio, Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='c'"));
            Assert.Equal(control, Num("SELECT SUM(ULT_CVE) FROM " + S + "TBLCONTROL01"));
            Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "COMPC01 WHERE SU_REFER='FAC-ROLL'"));
            Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "PAGA_M01 WHERE NO_FACTURA='FAC-ROLL'"));
            Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "OBS_DOCC01 WHERE STR_OBS='no debe quedar'"));
            Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "MINVE01 WHERE CVE_ART='CMP-R'"));
            Assert.Equal(8f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMP-R'"));
            Assert.Equal(0f, Num("SELECT COUNT(*) FROM HistorialInve WHERE CVE_ART='CMP-R'"));
        }

        [Fact]
        public void PurchaseCancelIsRefusedWhilePaidOrStockIsGoneOrAlreadyCancelled()
        {
            Articulo("CMP-X");
            // Saved and read back; the stock goes from 8 to 8 + 5 = 13.
            var leida = CompraGuardada(Partida("CMP-X", 5, 10));
            CompraServices service = CompraServices.getInstance();

            // A payment already applied to the purchase.
            db.Exec("INSERT INTO " + S + "PAGA_DET01 (CVE_PROV, REFER, NUM_CPTO, DOCTO, IMPORTE) VALUES ('CMPPROV', @p0, 10, 'PAGO-CMP', 20)", DatabaseFixture.P("@p0", leida.Folio));
            Assert.False(service.cancel(leida));
            Assert.Contains("cuentas por pagar", service.LOG_ERRORES);
            db.Exec("DELETE FROM " + S + "PAGA_DET01 WHERE DOCTO='PAGO-CMP'");

            // Most of the stock has been sold since (13 -> 3): taking the 5 bought back out would go below zero.
            db.Exec("UPDATE " + S + "INVE01 SET EXIST=3 WHERE CVE_ART='CMP-X'");
            // Removing 5 from 3 would leave −2, so the cancel is refused. The header stays 'E',
            // and the payable and the stock are untouched.
            Assert.False(service.cancel(leida));
            Assert.Contains("negativo", service.LOG_ERRORES);
            Assert.Equal("E", db.Scalar("SELECT STATUS FROM " + S + "COMPC01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", leida.Folio)));
            Assert.Equal(1f, Num("SELECT COUNT(*) FROM " + S + "PAGA_M01 WHERE DOCTO=@p0 AND CVE_PROV='CMPPROV'", leida.Folio));
            Assert.Equal(3f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMP-X'"));

            // With the stock back at 13, the cancel goes through (13 − 5 = 8). A second cancel of
            // the same object is refused with "cancelado previamente".
            db.Exec("UPDATE " + S + "INVE01 SET EXIST=13 WHERE CVE_ART='CMP-X'");
            Assert.True(service.cancel(leida), service.LOG_ERRORES);
            Assert.False(service.cancel(leida));
            Assert.Contains("cancelado previamente", service.LOG_ERRORES);
            Assert.Equal(8f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMP-X'"));
        }

        /// <summary>Saves a purchase and reads it back from the tables, as the front end shows it.</summary>
        private AltaCompraSae CompraGuardada(params AltaCompraSae_Partida[] partidas)
        {
            // Saves through the service, then rebuilds the document from COMPC and PAR_COMPC so
            // that a cancel sees only stored values.
            var compra = Compra(partidas);
            CompraServices service = CompraServices.getInstance();
            Assert.True(service.save(compra), service.LOG_ERRORES);
            var leida = new AltaCompraSae();
            leida.copyFrom(new Model.ConcreteSae7.SqlCOMPCRepository().getComprasBy("CMPPROV").First(c => c.CVE_DOC == compra.Folio), compra.Proveedor);
            foreach (PAR_COMPC par in new Model.Concrete.SqlPAR_COMPCRepository().getBy(compra.Folio))
                leida.Partidas.Add(AltaCompraSae_Partida.FromPartidaCOMPC(par));
            return leida;
        }

        /// <summary>
        /// A return of the given type for CMPPROV: "Compra" is returned against a purchase and
        /// "Directa" has no purchase behind it. The supplier set here has no credit days.
        /// </summary>
        private static AltaCompraDevolucionSae Devolucion(string tipo, params AltaCompraDevolucionSae_Partida[] partidas)
        {
            var devolucion = new AltaCompraDevolucionSae { ReferenciaProveedor = "NC-1", TipoDevolucion = tipo };
            devolucion.setProveedor(new Proveedor { Clave = "CMPPROV", Nombre = "Proveedor" });
            foreach (var p in partidas) devolucion.Partidas.Add(p);
            return devolucion;
        }

        /// <summary>A stored return read back from COMPD/PAR_COMPD, as the front end cancels it.</summary>
        private AltaCompraDevolucionSae DevolucionGuardada(string folio)
        {
            // Reads the header columns that copyFrom needs, where "as string" turns a NULL into
            // null, and rebuilds the lines from PAR_COMPD.
            var row = db.Rows("SELECT CVE_DOC, SU_REFER, DOC_ANT FROM " + S + "COMPD01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", folio))[0];
            var leida = new AltaCompraDevolucionSae();
            leida.copyFrom(new COMPD { CVE_DOC = (string)row["CVE_DOC"], SU_REFER = row["SU_REFER"] as string, DOC_ANT = row["DOC_ANT"] as string }, new Proveedor { Clave = "CMPPROV" });
            foreach (PAR_COMPD par in new Model.Concrete.SqlPAR_COMPDRepository().getBy(folio))
                leida.Partidas.Add(AltaCompraDevolucionSae_Partida.FromPartidaCOMPD(par));
            return leida;
        }

        [Fact]
        public void PurchaseReturnIsSavedAndCancelled()
        {
            Articulo("CMD-A");
            // A PROV01 row with 15 credit days, inserted only if missing. The return's credit due
            // date follows these 15 days, since the Proveedor set on the return has none.
            db.Exec("INSERT INTO " + S + "PROV01 (CLAVE, NOMBRE, DIASCRED) SELECT 'CMPPROV', 'Proveedor', 15 WHERE NOT EXISTS (SELECT 1 FROM " + S + "PROV01 WHERE CLAVE='CMPPROV')");
            var compra = CompraGuardada(Partida("CMD-A", 5, 12));   // stock 8 -> 13, average cost (80 + 60) / 13
            string config = "UPDATE datos_empresa SET MultialmacenActivado=@m";
            // Multi-warehouse is turned on only after the purchase is saved, so the purchase put
            // nothing into MULT01.
            db.Exec(config, DatabaseFixture.P("@m", 1));
            try
            {
                float folio = Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='d'");
                // FromPartidaCompra copies the purchase line together with the purchase folio; the
                // quantity is then cut to 2 of the 5.
                var linea = AltaCompraDevolucionSae_Partida.FromPartidaCompra((AltaCompraSae_Partida)compra.Partidas[0], compra.Folio);
                linea.Cantidad = 2;
                var devolucion = Devolucion("Compra", linea);
                devolucion.PartidasOriginales = 1;
                CompraDevolucionService service = CompraDevolucionService.getInstance();
                Assert.True(service.save(devolucion), service.LOG_ERRORES);
                string cve = devolucion.FolioDevolucion;
                Assert.Equal(folio + 1, Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='d'"));
                var compd = db.Rows("SELECT * FROM " + S + "COMPD01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", cve))[0];
                Assert.Equal(folio + 1, Convert.ToSingle(compd["FOLIO"]));
                // DOC_ANT holds the folio of the purchase being returned.
                Assert.Equal(compra.Folio, compd["DOC_ANT"]);
                // 2 × 12 × 1.16 = 27.84.
                Assert.Equal(27.84, Convert.ToDouble(compd["IMPORTE"]), 2);
                Assert.Equal(1f, Num("SELECT COUNT(*) FROM " + S + "PAR_COMPD01 WHERE CVE_DOC=@p0", cve));
                // The credit is applied to the purchase in PAGA_DET, due after the supplier's 15 days.
                var abono = db.Rows("SELECT * FROM " + S + "PAGA_DET01 WHERE DOCTO=@p0 AND CVE_PROV='CMPPROV'", DatabaseFixture.P("@p0", cve))[0];
                Assert.Equal(compra.Folio, abono["REFER"]);
                // The credit has sign −1, and its due date falls 15 days after its application
                // date.
                Assert.Equal(-1, Convert.ToInt32(abono["SIGNO"]));
                Assert.Equal(15.0, (Convert.ToDateTime(abono["FECHA_VENC"]) - Convert.ToDateTime(abono["FECHA_APLI"])).TotalDays, 3);
                // PagaMInserted stays null: a return against a purchase writes its credit to
                // PAGA_DET, not as a new PAGA_M row.
                Assert.Null(service.PagaMInserted);
                // The return's kardex row is concept 52 with sign −1, taking the stock from 13 to
                // 13 − 2 = 11.
                var kardex = db.Rows("SELECT * FROM " + S + "MINVE01 WHERE REFER=@p0 AND TIPO_DOC='d' AND CVE_CPTO=52 AND CVE_ART='CMD-A'", DatabaseFixture.P("@p0", cve))[0];
                Assert.Equal(-1, Convert.ToInt32(kardex["SIGNO"]));
                Assert.Equal(11.0, Convert.ToDouble(kardex["EXISTENCIA"]));
                Assert.Equal(11f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMD-A'"));
                // Warehouse 1 holds 8 of the 13 (the purchase came in with multi-warehouse off) and gives up 2.
                Assert.Equal(6f, Num("SELECT EXIST FROM " + S + "MULT01 WHERE CVE_ART='CMD-A' AND CVE_ALM=1"));
                // The purchase line's pending quantity drops from 5 to 3, the purchase becomes
                // partly linked, 'P', and two link rows join it to the return.
                Assert.Equal(3f, Num("SELECT PXR FROM " + S + "PAR_COMPC01 WHERE CVE_DOC=@p0", compra.Folio));
                Assert.Equal("P", db.Scalar("SELECT ENLAZADO FROM " + S + "COMPC01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", compra.Folio)));
                Assert.Equal(2f, Num("SELECT COUNT(*) FROM " + S + "DOCTOSIGC01 WHERE (CVE_DOC=@p0 AND TIP_DOC='d') OR (CVE_DOC_E=@p0 AND TIP_DOC_E='d')", cve));
                // Takes the newest HistorialInve row of the article, because the purchase added
                // one earlier.
                Assert.Equal(11f, Num("SELECT EXIST FROM HistorialInve WHERE CVE_ART='CMD-A' AND Id=(SELECT MAX(Id) FROM HistorialInve WHERE CVE_ART='CMD-A')"));
                Assert.Equal(1f, Num("SELECT COUNT(*) FROM HistorialMinve WHERE REFER=@p0 AND TIPO_DOC='d' AND CVE_ART='CMD-A'", cve));

                var leida = DevolucionGuardada(cve);
                // Cancelling the return marks it 'C' and removes its PAGA_DET credit.
                Assert.True(service.cancel(leida), service.LOG_ERRORES);
                Assert.Equal("C", db.Scalar("SELECT STATUS FROM " + S + "COMPD01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", cve)));
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "PAGA_DET01 WHERE DOCTO=@p0 AND CVE_PROV='CMPPROV'", cve));
                // The reversing movement is concept 5 and links back to the return's concept 52
                // row.
                var reverso = db.Rows("SELECT * FROM " + S + "MINVE01 WHERE REFER=@p0 AND TIPO_DOC='d' AND CVE_CPTO=5 AND CVE_ART='CMD-A'", DatabaseFixture.P("@p0", cve))[0];
                Assert.Equal(kardex["NUM_MOV"], reverso["MOV_ENLAZADO"]);
                // Stock goes back from 11 to 11 + 2 = 13, warehouse 1 from 6 to 8, and the
                // purchase line's pending quantity to 5.
                Assert.Equal(13f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMD-A'"));
                Assert.Equal(8f, Num("SELECT EXIST FROM " + S + "MULT01 WHERE CVE_ART='CMD-A' AND CVE_ALM=1"));
                Assert.Equal(5f, Num("SELECT PXR FROM " + S + "PAR_COMPC01 WHERE CVE_DOC=@p0", compra.Folio));
                // Nothing returned any more: the purchase is free again and can itself be cancelled.
                Assert.Equal("O", db.Scalar("SELECT ENLAZADO FROM " + S + "COMPC01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", compra.Folio)));
                CompraServices compras = CompraServices.getInstance();
                // The purchase can be cancelled only now, with no return linked to it any more.
                Assert.True(compras.cancel(compra), compras.LOG_ERRORES);
                // The purchase had not put its 5 into warehouse 1, and its cancel takes them out.
                Assert.Equal(3f, Num("SELECT EXIST FROM " + S + "MULT01 WHERE CVE_ART='CMD-A' AND CVE_ALM=1"));
            }
            finally
            {
                db.Exec(config, DatabaseFixture.P("@m", 0));
            }
        }

        [Fact]
        public void PayablesAreCopiedToTheCentralDatabaseAndCancelledThere()
        {
            // Prefix for the central SAE tables, reached through the linked server named by the
            // fixture.
            const string L = DatabaseFixture.LinkedSae + ".dbo.";
            Articulo("CMR-A");
            // The three branch settings are saved first and written back in the finally block.
            string config = "UPDATE datos_empresa SET EsSucursal=@s, NumeroCargo=@n, AlmacenDefault=@a";
            var antes = db.Rows("SELECT EsSucursal, NumeroCargo, AlmacenDefault FROM datos_empresa")[0];
            // Makes this database a branch with charge number 7 and default warehouse 3.
            db.Exec(config, DatabaseFixture.P("@s", 1), DatabaseFixture.P("@n", 7), DatabaseFixture.P("@a", 3));
            try
            {
                // Purchase: its payable goes to the central PAGA_M as "C3-<folio>" and to the local cache.
                var compra = Compra(Partida("CMR-A", 1, 50));
                CompraServices compras = CompraServices.getInstance();
                Assert.True(compras.save(compra), compras.LOG_ERRORES);
                // The remote copy is a separate call that takes the PagaMInserted of the local
                // save. Its reference is "C3-" plus the trimmed folio, where 3 matches the
                // AlmacenDefault set here.
                CompraRemoteServices.getInstance().save(compras.PagaMInserted);
                string refer = "C3-" + compra.Folio.Trim();
                // The query compares REFER without its leading spaces.
                var central = db.Rows("SELECT * FROM " + L + "PAGA_M01 WHERE LTRIM(REFER)=@p0 AND NUM_CPTO=1", DatabaseFixture.P("@p0", refer))[0];
                // NUM_CARGO takes the NumeroCargo of 7, the amount is 50 × 1.16 = 58, and the
                // cache row is marked Replicado 1.
                Assert.Equal(7, Convert.ToInt32(central["NUM_CARGO"]));
                Assert.Equal(58.0, Convert.ToDouble(central["IMPORTE"]), 2);
                Assert.Equal(1f, Num("SELECT Replicado FROM CachePAGA_M WHERE LTRIM(REFER)=@p0", refer));

                // The local cancel runs first; the remote cancel then deletes both the central row
                // and the cache row.
                Assert.True(compras.cancel(compra), compras.LOG_ERRORES);
                CompraRemoteServices.getInstance().cancel(compra);
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + L + "PAGA_M01 WHERE LTRIM(REFER)=@p0", refer));
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM CachePAGA_M WHERE LTRIM(REFER)=@p0", refer));

                // Direct return (no purchase behind it): a PAGA_M credit (concept 12), copied as "D3-<folio>".
                var devolucion = Devolucion("Directa", new AltaCompraDevolucionSae_Partida { Producto = "CMR-A", Cantidad = 1, CostoPorUnidad = 10, PrecioUnitario = 10, Esquema = 81, UnidadMedida = "pz", NumeroAlmacen = 1 });
                CompraDevolucionService devoluciones = CompraDevolucionService.getInstance();
                // A direct return writes a PAGA_M credit, concept 12 with sign −1, instead of a
                // PAGA_DET entry.
                Assert.True(devoluciones.save(devolucion), devoluciones.LOG_ERRORES);
                Assert.Equal(-1f, Num("SELECT SIGNO FROM " + S + "PAGA_M01 WHERE DOCTO=@p0 AND NUM_CPTO=12 AND CVE_PROV='CMPPROV'", devolucion.FolioDevolucion));
                // The remote copy uses the prefix "D3-" with the return's trimmed folio and keeps
                // the amount of 10.
                CompraDevolucionRemoteServices.getInstance().save(devoluciones.PagaMInserted);
                string referD = "D3-" + devolucion.FolioDevolucion.Trim();
                Assert.Equal(10f, Num("SELECT IMPORTE FROM " + L + "PAGA_M01 WHERE LTRIM(REFER)=@p0 AND NUM_CPTO=12", referD), 2);
                Assert.Equal(1f, Num("SELECT COUNT(*) FROM CachePAGA_M WHERE LTRIM(REFER)=@p0", referD));

                // Cancelling a direct return sets IsCancelDirecta and deletes the concept 12 row.
                // The remote cancel then removes the central copy and the cache row.
                Assert.True(devoluciones.cancel(devolucion), devoluciones.LOG_ERRORES);
                Assert.True(devoluciones.IsCancelDirecta);
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "PAGA_M01 WHERE DOCTO=@p0 AND NUM_CPTO=12 AND CVE_PROV='CMPPROV'", devolucion.FolioDevolucion));
                CompraDevolucionRemoteServices.getInstance().cancel(devolucion);
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + L + "PAGA_M01 WHERE LTRIM(REFER)=@p0", referD));
                Assert.Equal(0f, Num("SELECT COUNT(*) FROM CachePAGA_M WHERE LTRIM(REFER)=@p0", referD));
            }
            finally
            {
                // Writes the three branch settings back from the snapshot.
                db.Exec(config, DatabaseFixture.P("@s", antes["EsSucursal"]), DatabaseFixture.P("@n", antes["NumeroCargo"]), DatabaseFixture.P("@a", antes["AlmacenDefault"]));
            }
        }

        [Fact]
        public void PurchaseReturnBeyondStockWritesNothingAndACancelledReturnIsNotCancelledTwice()
        {
            Articulo("CMD-X");
            var compra = CompraGuardada(Partida("CMD-X", 4, 10));   // stock 12
            db.Exec("UPDATE " + S + "INVE01 SET EXIST=1 WHERE CVE_ART='CMD-X'");
            float folio = Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='d'");
            var linea = AltaCompraDevolucionSae_Partida.FromPartidaCompra((AltaCompraSae_Partida)compra.Partidas[0], compra.Folio);
            var devolucion = Devolucion("Compra", linea);
            devolucion.ReferenciaProveedor = "NC-ROLL";
            CompraDevolucionService service = CompraDevolucionService.getInstance();
            Assert.False(service.save(devolucion));
            Assert.Contains("negativo", service.LOG_ERRORES);
            Assert.Equal(folio, Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='d'"));
            Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "COMPD01 WHERE SU_REFER='NC-ROLL'"));
            Assert.Equal(0f, Num("SELECT COUNT(*) FROM " + S + "PAGA_DET01 WHERE NO_FACTURA='NC-ROLL'"));
            Assert.Equal(1f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMD-X'"));

            db.Exec("UPDATE " + S + "INVE01 SET EXIST=12 WHERE CVE_ART='CMD-X'");
            Assert.True(service.save(devolucion), service.LOG_ERRORES);
            var leida = DevolucionGuardada(devolucion.FolioDevolucion);
            Assert.True(service.cancel(leida), service.LOG_ERRORES);
            Assert.False(service.cancel(leida));
            Assert.Contains("cancelado previamente", service.LOG_ERRORES);
            Assert.Equal(12f, Num("SELECT EXIST FROM " + S + "INVE01 WHERE CVE_ART='CMD-X'"));
        }

        [Fact]
        public void CentralPayableIsOnlyForBranchesAndIsMarkedCancelledWhenTheCentralDeleteFails()
        {
            const string L = DatabaseFixture.LinkedSae + ".dbo.";
            Articulo("CMR-X");
            var compra = Compra(Partida("CMR-X", 1, 20));
            CompraServices compras = CompraServices.getInstance();
            Assert.True(compras.save(compra), compras.LOG_ERRORES);
            string refer = "C3-" + compra.Folio.Trim();

            // Not a branch: nothing is copied.
            CompraRemoteServices.getInstance().save(compras.PagaMInserted);
            // The count is made by DOCTO before any branch setting is made; while the database is
            // not a branch, no cache row is written.
            Assert.Equal(0f, Num("SELECT COUNT(*) FROM CachePAGA_M WHERE DOCTO=@p0 AND NUM_CPTO=1", compra.Folio));

            string config = "UPDATE datos_empresa SET EsSucursal=@s, AlmacenDefault=@a";
            var antes = db.Rows("SELECT EsSucursal, AlmacenDefault FROM datos_empresa")[0];
            // Makes the database a branch with warehouse 3, leaving NumeroCargo as it was.
            db.Exec(config, DatabaseFixture.P("@s", 1), DatabaseFixture.P("@a", 3));
            try
            {
                // The same PAGA_M row is copied now that the database is a branch.
                CompraRemoteServices.getInstance().save(compras.PagaMInserted);
                // The central row is gone (e.g. removed there), so the central delete fails.
                db.Exec("DELETE FROM " + L + "PAGA_M01 WHERE LTRIM(REFER)=@p0", DatabaseFixture.P("@p0", refer));
                // With the central row gone, the central delete fails. The cache row is kept and
                // marked Cancelado 1 instead of being deleted.
                CompraRemoteServices.getInstance().cancel(compra);
                var cache = db.Rows("SELECT Cancelado FROM CachePAGA_M WHERE LTRIM(REFER)=@p0", DatabaseFixture.P("@p0", refer));
                Assert.Single(cache);
                Assert.Equal(1, Convert.ToInt32(cache[0]["Cancelado"]));
            }
            finally
            {
                // Writes the branch settings back from the snapshot.
                db.Exec(config, DatabaseFixture.P("@s", antes["EsSucursal"]), DatabaseFixture.P("@a", antes["AlmacenDefault"]));
            }
        }
    }
}
