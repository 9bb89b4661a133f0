/*
 * Integration tests that call the transfer, multi-warehouse and goods-distribution services
 * against the shared database fixture, then read the tables directly to check stock, kardex rows,
 * local records and notices. The constructor seeds control rows and folio settings only when they
 * are missing. Each test inserts its own articles under distinct keys so the tests do not share
 * rows. Helpers build transfer and distribution objects and read stock back. Tests that switch
 * MultialmacenActivado save the previous value first and restore it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Concrete;
using Model.Entities;
using Model.Services;
using Model.Shared;
using Xunit;

namespace Model.Tests
{
    /// <summary>Jobs 11-13: transfers between warehouses, distribution of goods, multi-warehouse stock.</summary>
    [Collection("db")]
    public class TraspasoTests
    {
        /// <summary>
        /// Fully qualified table names in the SAE and linked ERP databases. Avisos is also used as
        /// a prefix, so Avisos + "Partidas" names the notice-line table.
        /// </summary>
        private const string Inve = DatabaseFixture.Sae + ".dbo.INVE01", Minve = DatabaseFixture.Sae + ".dbo.MINVE01",
            Mult = DatabaseFixture.Sae + ".dbo.MULT01", Avisos = DatabaseFixture.LinkedErp + ".dbo.TraspasosConsolidados";
        private readonly DatabaseFixture db;

        /// <summary>
        /// Runs before every test. Both inserts are guarded by NOT EXISTS, so repeated runs against
        /// the same database add nothing twice.
        /// </summary>
        public TraspasoTests(DatabaseFixture db)
        {
            this.db = db;
            // Ensures control rows exist for table ids 44 and 32, starting ULT_CVE at 0 when
            // created.
            foreach (int id in new[] { 44, 32 })
                db.Exec("INSERT INTO " + DatabaseFixture.Sae + ".dbo.TBLCONTROL01 (ID_TABLA, ULT_CVE) SELECT @id, 0 WHERE NOT EXISTS (SELECT 1 FROM " +
                        DatabaseFixture.Sae + ".dbo.TBLCONTROL01 WHERE ID_TABLA = @id)", DatabaseFixture.P("@id", id));
            // Seeds folio prefix TPS and cancellation prefix TPSC, each with consecutive 1, only
            // if the configuration table is empty. FolioSiguiente reads this row.
            db.Exec("INSERT INTO ConfiguracionModuloTraspasos (Folio, ConsecutivoFolio, FolioCancelacion, ConsecutivoFolioCancelacion) " +
                    "SELECT 'TPS', 1, 'TPSC', 1 WHERE NOT EXISTS (SELECT 1 FROM ConfiguracionModuloTraspasos)");
        }

        /// <summary>
        /// Article with 10 in stock at cost 5, sending 4 to warehouse 16.
        /// </summary>
        [Fact]
        public void SalidaLowersStockAndLeavesDocumentKardexAndNotice()
        {
            Articulo("TRA-S1", 10, 5);
            // Read before saving, so it is the folio the save should use. With prefix TPS and
            // consecutive 1 it is "TPSS1".
            string folio = FolioSiguiente("S");
            AltaTraspasoSae traspaso = Traspaso(16, Partida("TRA-S1", 4));
            TraspasoServices service = TraspasoServices.getInstance();
            // The screen shows the box total first: a pack of 1 is one box, and the pack stays 1.
            Assert.Equal(1f, traspaso.TotalDeCajas);

            // LOG_ERRORES is passed as the assertion message so a failure shows the service's
            // error text.
            Assert.True(service.saveSalida(traspaso), service.LOG_ERRORES);

            Assert.Equal(folio, traspaso.FolioDocumento);
            // 10 − 4 = 6.
            Assert.Equal(6.0, Exist("TRA-S1"));
            var kardex = db.Rows("SELECT * FROM " + Minve + " WHERE CVE_ART = 'TRA-S1'").Single();
            Assert.Equal(folio, kardex["REFER"]);
            // SIGNO −1 marks the kardex row as outgoing.
            Assert.Equal(-1, Convert.ToInt32(kardex["SIGNO"]));
            Assert.Equal(4.0, Convert.ToDouble(kardex["CANT"]));
            Assert.Equal(6.0, Convert.ToDouble(kardex["EXISTENCIA"]));
            // VEND holds the destination warehouse as text.
            Assert.Equal("16", kardex["VEND"]);
            var local = db.Rows("SELECT * FROM Traspasos WHERE UUID = @u", DatabaseFixture.P("@u", traspaso.UUID)).Single();
            Assert.Equal(AltaTraspasoSae.E_PENDING, local["Estatus"]);
            // Importe is 4 × CostoPorUnidad 5 = 20, not 4 × Precio 8.
            Assert.Equal(20.0, Convert.ToDouble(local["Importe"]));
            Assert.Equal("TRA-S1", db.Scalar("SELECT Producto FROM TraspasosPartidas WHERE TraspasoId = @id", DatabaseFixture.P("@id", local["Id"])));
            Assert.Equal(1.0, Convert.ToDouble(db.Scalar("SELECT UnidadEmpaque FROM TraspasosPartidas WHERE TraspasoId = @id", DatabaseFixture.P("@id", local["Id"]))));
            var aviso = db.Rows("SELECT * FROM " + Avisos + " WHERE UUID = @u", DatabaseFixture.P("@u", traspaso.UUID)).Single();
            Assert.Equal(16, Convert.ToInt32(aviso["NumeroAlmacenDestino"]));
            Assert.Equal(0, Convert.ToInt32(aviso["ProcesadoConExito"]));
            Assert.Equal(4.0, Convert.ToDouble(db.Scalar("SELECT Cantidad FROM " + Avisos + "Partidas WHERE TraspasoId = @id", DatabaseFixture.P("@id", aviso["Id"]))));
            // A successful save consumes the folio, so the next one differs.
            Assert.NotEqual(folio, FolioSiguiente("S"));
            // The history tables must mirror the new stock and the kardex reference.
            Assert.Equal(6.0, Convert.ToDouble(db.Scalar("SELECT EXIST FROM HistorialInve WHERE CVE_ART = 'TRA-S1'")));
            Assert.Equal(folio, db.Scalar("SELECT REFER FROM HistorialMinve WHERE CVE_ART = 'TRA-S1'"));
        }

        /// <summary>
        /// TRA-R1 can cover 4, but TRA-R2 has 3 and is asked for 7.
        /// </summary>
        [Fact]
        public void SalidaRollsBackEverythingWhenALineExceedsStock()
        {
            Articulo("TRA-R1", 10, 5);
            Articulo("TRA-R2", 3, 5);
            string folio = FolioSiguiente("S");
            AltaTraspasoSae traspaso = Traspaso(16, Partida("TRA-R1", 4), Partida("TRA-R2", 7));
            TraspasoServices service = TraspasoServices.getInstance();

            Assert.False(service.saveSalida(traspaso));

            // The error text names the product that failed.
            Assert.Contains("TRA-R2", service.LOG_ERRORES);
            // TRA-R1's valid line is undone too, so the save is all-or-nothing.
            Assert.Equal(10.0, Exist("TRA-R1"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM " + Minve + " WHERE CVE_ART IN ('TRA-R1', 'TRA-R2')"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Traspasos WHERE UUID = @u", DatabaseFixture.P("@u", traspaso.UUID)));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM " + Avisos + " WHERE UUID = @u", DatabaseFixture.P("@u", traspaso.UUID)));
            // A failed save does not consume the folio.
            Assert.Equal(folio, FolioSiguiente("S"));
            // A transfer with no lines throws. Assert.Throws passes only when the exception type
            // is exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => service.saveSalida(Traspaso(16)));
        }

        /// <summary>
        /// Sends to warehouse 23, then checks listing by destination, cancellation and the two
        /// refusal cases.
        /// </summary>
        [Fact]
        public void SalidaIsListedByDestinationAndCancelled()
        {
            Articulo("TRA-C1", 10, 5);
            AltaTraspasoSae enviado = Traspaso(23, Partida("TRA-C1", 4));
            TraspasoServices service = TraspasoServices.getInstance();
            Assert.True(service.saveSalida(enviado), service.LOG_ERRORES);

            // Filtering by destination 26 must leave out a transfer addressed to 23.
            Assert.DoesNotContain(service.getTraspasosBy(26, DateTime.Today, DateTime.Today), t => t.UUID == enviado.UUID);
            AltaTraspasoSae traspaso = service.getTraspasosBy(23, DateTime.Today, DateTime.Today).Single(t => t.UUID == enviado.UUID);
            Assert.Equal(4, traspaso.Partidas.Single().Cantidad);
            // Cancels the copy read back from the service, not the object that was saved.
            Assert.True(service.cancelSalida(traspaso), service.LOG_ERRORES);

            // Cancelling returns the 4 units: 6 + 4 = 10.
            Assert.Equal(10.0, Exist("TRA-C1"));
            // The reversal is a single incoming row (SIGNO 1) with concept 7 and resulting stock
            // 10.
            var kardex = db.Rows("SELECT * FROM " + Minve + " WHERE CVE_ART = 'TRA-C1' AND SIGNO = 1").Single();
            Assert.Equal(7, Convert.ToInt32(kardex["CVE_CPTO"]));
            Assert.Equal(10.0, Convert.ToDouble(kardex["EXISTENCIA"]));
            Assert.Equal(AltaTraspasoSae.E_CANCEL, db.Scalar("SELECT Estatus FROM Traspasos WHERE UUID = @u", DatabaseFixture.P("@u", enviado.UUID)));
            Assert.Equal(AltaTraspasoSae.E_CANCEL, db.Scalar("SELECT Estatus FROM " + Avisos + " WHERE UUID = @u", DatabaseFixture.P("@u", enviado.UUID)));

            // A second cancel is refused with a message containing "cancelado".
            Assert.False(service.cancelSalida(traspaso));
            Assert.Contains("cancelado", service.LOG_ERRORES);
            // Only the in-memory status is changed. Cancel refuses it with "recibido", so the
            // check reads the passed object's status.
            traspaso.Estatus = AltaTraspasoSae.E_SUCCESS;
            Assert.False(service.cancelSalida(traspaso));
            Assert.Contains("recibido", service.LOG_ERRORES);
            // Neither refusal moved stock.
            Assert.Equal(10.0, Exist("TRA-C1"));
        }

        /// <summary>
        /// Article with 6 in stock at cost 5 receives 4 at cost 10 from a notice sent by warehouse
        /// 12.
        /// </summary>
        [Fact]
        public void EntradaReceivesANoticeAddressedToTheWarehouse()
        {
            Articulo("TRA-E1", 6, 5);
            string uuid = Guid.NewGuid().ToString();
            // The notice is addressed to the company's default warehouse so the service treats it
            // as incoming here.
            object almacen = db.Scalar("SELECT AlmacenDefault FROM datos_empresa");
            // Inserts a pending notice under a fresh UUID.
            db.Exec("INSERT INTO " + Avisos + " (Numero, Descripcion, Tipo, FolioDocumento, Fecha, NumeroAlmacen, Sucursal, NumeroAlmacenDestino, TipoDocumento, ProcesadoConExito, Estatus, UUID, Observaciones, Importe) " +
                    "VALUES (57, 'Envio', 'S', 'TPSS900', @f, 12, 'Norte', @a, 'N', 0, @e, @u, '', 40)", DatabaseFixture.P("@f", DateTime.Today),
                    DatabaseFixture.P("@a", almacen), DatabaseFixture.P("@e", AltaTraspasoSae.E_PENDING), DatabaseFixture.P("@u", uuid));
            // Inserts the notice line with INSERT … SELECT so it takes the Id of the notice just
            // inserted, found by UUID.
            db.Exec("INSERT INTO " + Avisos + "Partidas (TraspasoId, Producto, Descripcion, Cantidad, UnidadMedida, UnidadEmpaque, CostoPorUnidad, NumeroAlmacen, Departamento, Precio, PrecioVenta) " +
                    "SELECT Id, 'TRA-E1', 'Articulo', 4, 'PZA', 1, 10, 12, 'D1', 20, 80 FROM " + Avisos + " WHERE UUID = @u", DatabaseFixture.P("@u", uuid));
            var avisos = new SqlAltaTraspasoNotificacionesSaeRepository();
            // Counted before receiving so the drop by one can be checked afterwards.
            int pendientes = avisos.count();
            AltaTraspasoSae traspaso = avisos.getAll().Single(t => t.UUID == uuid);
            // getAll returns headers only, so the lines are loaded with getPartidas and attached
            // before saving.
            foreach (AltaTraspasoSae_Partida partida in avisos.getPartidas(traspaso.Id)) traspaso.Partidas.Add(partida);
            string folio = FolioSiguiente("E");
            TraspasoServices service = TraspasoServices.getInstance();

            Assert.True(service.saveEntrada(traspaso), service.LOG_ERRORES);

            var inve = db.Rows("SELECT EXIST, COSTO_PROM, ULT_COSTO FROM " + Inve + " WHERE CVE_ART = 'TRA-E1'").Single();
            // 6 + 4 = 10.
            Assert.Equal(10.0, Convert.ToDouble(inve["EXIST"]));
            // Weighted average cost: (6 × 5 + 4 × 10) / 10 = 70 / 10 = 7.
            Assert.Equal(7.0, Convert.ToDouble(inve["COSTO_PROM"]), 3);
            // Last cost takes the incoming unit cost of 10.
            Assert.Equal(10.0, Convert.ToDouble(inve["ULT_COSTO"]));
            var kardex = db.Rows("SELECT * FROM " + Minve + " WHERE CVE_ART = 'TRA-E1'").Single();
            Assert.Equal(folio, kardex["REFER"]);
            Assert.Equal(1, Convert.ToInt32(kardex["SIGNO"]));
            // On an incoming row, VEND holds the origin warehouse 12.
            Assert.Equal("12", kardex["VEND"]);
            // The receipt is stored locally under the sender's UUID with the new entrada folio.
            object idLocal = db.Scalar("SELECT Id FROM Traspasos WHERE UUID = @u AND FolioDocumento = @f", DatabaseFixture.P("@u", uuid), DatabaseFixture.P("@f", folio));
            var recibido = db.Rows("SELECT * FROM " + Avisos + " WHERE UUID = @u", DatabaseFixture.P("@u", uuid)).Single();
            Assert.Equal(AltaTraspasoSae.E_SUCCESS, recibido["Estatus"]);
            // The notice is marked successful and linked to the local receipt through IdRecepcion.
            Assert.Equal(Convert.ToInt32(idLocal), Convert.ToInt32(recibido["IdRecepcion"]));
            // A processed notice no longer counts as pending or appears in getAll.
            Assert.Equal(pendientes - 1, avisos.count());
            Assert.DoesNotContain(avisos.getAll(), t => t.UUID == uuid);

            // Receiving the same object again is refused with a message containing "procesado".
            Assert.False(service.saveEntrada(traspaso));
            Assert.Contains("procesado", service.LOG_ERRORES);
            // With the in-memory status set to success, the refusal message contains "transito"
            // instead.
            traspaso.Estatus = AltaTraspasoSae.E_SUCCESS;
            Assert.False(service.saveEntrada(traspaso));
            Assert.Contains("transito", service.LOG_ERRORES);
            // The refusals did not change stock.
            Assert.Equal(10.0, Exist("TRA-E1"));
        }

        /// <summary>
        /// Seeds 10 units of TRA-M1 in warehouse 12 in MULT01 and in the ERP table for 12, and 0
        /// units in the ERP table for 16.
        /// </summary>
        [Fact]
        public void MultialmacenSetsWarehouseStockOnlyWhenActivated()
        {
            db.Exec("INSERT INTO " + Mult + " (CVE_ART, CVE_ALM, STATUS, EXIST) VALUES ('TRA-M1', 12, 'A', 10)");
            db.Exec("INSERT INTO " + DatabaseFixture.LinkedErp + ".dbo.INVEERP12 (CVE_ART, EXIST) VALUES ('TRA-M1', 10)");
            db.Exec("INSERT INTO " + DatabaseFixture.LinkedErp + ".dbo.INVEERP16 (CVE_ART, EXIST) VALUES ('TRA-M1', 0)");

            // Called under the stored company setting: it returns true, but the next assertion
            // expects MULT01 to stay at 10.
            Assert.True(ValidacionMultialmacen.getInstance(new SqlConnectionDB()).updateMultialmacen_Salida("TRA-M1", 6, 12));
            Assert.Equal(10.0, MultExist("TRA-M1", 12));
            // Saved so the finally block can restore the company setting whatever happens.
            object activado = db.Scalar("SELECT MultialmacenActivado FROM datos_empresa");
            try
            {
                Multialmacen(1);
                ValidacionMultialmacen validacion = ValidacionMultialmacen.getInstance(new SqlConnectionDB());
                // With the flag on, warehouse 12 goes from 10 to 6.
                Assert.True(validacion.updateMultialmacen_Salida("TRA-M1", 4, 12));
                // The entrada into 16 raises the ERP table from 0 to 4 but creates no MULT01 row
                // for 16.
                Assert.True(validacion.updateMultialmacen_Entrada("TRA-M1", 4, 16));
            }
            finally
            {
                Multialmacen(activado);
            }
            // Checked after the flag is restored; the changes made while it was on remain.
            Assert.Equal(6.0, MultExist("TRA-M1", 12));
            Assert.Equal(6.0, Convert.ToDouble(db.Scalar("SELECT EXIST FROM " + DatabaseFixture.LinkedErp + ".dbo.INVEERP12 WHERE CVE_ART = 'TRA-M1'")));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM " + Mult + " WHERE CVE_ART = 'TRA-M1' AND CVE_ALM = 16"));
            Assert.Equal(4.0, Convert.ToDouble(db.Scalar("SELECT EXIST FROM " + DatabaseFixture.LinkedErp + ".dbo.INVEERP16 WHERE CVE_ART = 'TRA-M1'")));
        }

        /// <summary>
        /// With multi-warehouse on, a transfer and its cancellation move warehouse stock by the
        /// line quantity.
        /// </summary>
        [Fact]
        public void TransferMovesWarehouseStockByTheQuantity()
        {
            Articulo("TRA-M2", 10, 5);
            // Warehouse 12 holds 7 of the 10.
            db.Exec("INSERT INTO " + Mult + " (CVE_ART, CVE_ALM, STATUS, EXIST) VALUES ('TRA-M2', 12, 'A', 7)");
            AltaTraspasoSae enviado = Traspaso(16, Partida("TRA-M2", 4));
            TraspasoServices service = TraspasoServices.getInstance();
            object activado = db.Scalar("SELECT MultialmacenActivado FROM datos_empresa");
            try
            {
                Multialmacen(1);
                // Warehouse 12 drops 7 − 4 = 3.
                Assert.True(service.saveSalida(enviado), service.LOG_ERRORES);
                Assert.Equal(3.0, MultExist("TRA-M2", 12));
                AltaTraspasoSae traspaso = service.getTraspasosBy(16, DateTime.Today, DateTime.Today).Single(t => t.UUID == enviado.UUID);
                // Cancelling puts the 4 back: 3 + 4 = 7.
                Assert.True(service.cancelSalida(traspaso), service.LOG_ERRORES);
                Assert.Equal(7.0, MultExist("TRA-M2", 12));
            }
            finally
            {
                Multialmacen(activado);
            }
        }

        /// <summary>
        /// Saves two distributions, checks folios and stored values, then applies branch receipts
        /// until the header status changes.
        /// </summary>
        [Fact]
        public void ReparticionIsSavedAndPendingFollowsTransfersPerBranch()
        {
            ReparticionMercanciaService service = ReparticionMercanciaService.getInstance();
            AltaReparticionMercancia reparticion = Reparticion("TRA-P1");
            // Both tables are emptied before any save so the folio assertions below start from
            // empty tables.
            db.Exec("TRUNCATE TABLE Reparticiones");
            db.Exec("TRUNCATE TABLE Reparticiones_Productos");

            Assert.True(service.save(reparticion), service.LOG_ERRORES);
            AltaReparticionMercancia segunda = Reparticion("TRA-P5");
            Assert.True(service.save(segunda), service.LOG_ERRORES);

            // Folios follow save order: RM-1, then RM-2.
            Assert.Equal("RM-1", reparticion.Folio);
            Assert.Equal("RM-2", segunda.Folio);
            // Looking up by folio returns exactly this distribution.
            Assert.Equal(new[] { reparticion.Id }, new SqlAltaReparticionMercanciaRepository().getBy(reparticion.Folio).Select(r => r.Id));
            var cabecera = db.Rows("SELECT * FROM Reparticiones WHERE Id = @id", DatabaseFixture.P("@id", reparticion.Id)).Single();
            Assert.Equal(reparticion.Folio, cabecera["Folio"]);
            Assert.Equal("OC-7", cabecera["OrdenSae"]);
            var linea = db.Rows("SELECT * FROM Reparticiones_Productos WHERE ReparticionId = @id", DatabaseFixture.P("@id", reparticion.Id)).Single();
            // The CM pending quantity starts at CantidadCM, 10.
            Assert.Equal(10.0, Convert.ToDouble(linea["CantidadCMPXR"]));
            // 2 per unit × 12 per pack = 24 per box.
            Assert.Equal(24.0, Convert.ToDouble(linea["UltimoCostoPorCaja"]));
            int idLinea = Convert.ToInt32(linea["Id"]);

            // Receipts of 4 from branch 16 and 8 from branch 23 against the same line.
            Assert.True(service.updatePXR(Recibido(16, idLinea, 4)), service.LOG_ERRORES);
            Assert.True(service.updatePXR(Recibido(23, idLinea, 8)), service.LOG_ERRORES);
            linea = db.Rows("SELECT * FROM Reparticiones_Productos WHERE Id = @id", DatabaseFixture.P("@id", idLinea)).Single();
            // 10 − 4 = 6 still pending on CM, and the CB pending column reads 0, while the header
            // status stays P.
            Assert.Equal(6.0, Convert.ToDouble(linea["CantidadCMPXR"]));
            Assert.Equal(0.0, Convert.ToDouble(linea["CantidadCBPXR"]));
            Assert.Equal("P", db.Scalar("SELECT Estatus FROM Reparticiones WHERE Id = @id", DatabaseFixture.P("@id", reparticion.Id)));

            // 6 more from 16 and 3 from 26 (CantidadFM is 3). After these the header status is T.
            Assert.True(service.updatePXR(Recibido(16, idLinea, 6)));
            Assert.True(service.updatePXR(Recibido(26, idLinea, 3)));
            Assert.Equal("T", db.Scalar("SELECT Estatus FROM Reparticiones WHERE Id = @id", DatabaseFixture.P("@id", reparticion.Id)));
        }

        /// <summary>
        /// Covers cancelling an unlinked distribution, refusing a linked one and rejecting invalid
        /// saves.
        /// </summary>
        [Fact]
        public void ReparticionIsCancelledOnlyWhileUnlinked()
        {
            ReparticionMercanciaService service = ReparticionMercanciaService.getInstance();
            AltaReparticionMercancia reparticion = Reparticion("TRA-P2");
            Assert.True(service.save(reparticion), service.LOG_ERRORES);

            // A freshly saved distribution with status E can be cancelled; it gets status C and a
            // cancellation date.
            Assert.True(service.Cancel(reparticion), service.LOG_ERRORES);

            var cabecera = db.Rows("SELECT * FROM Reparticiones WHERE Id = @id", DatabaseFixture.P("@id", reparticion.Id)).Single();
            Assert.Equal("C", cabecera["Estatus"]);
            Assert.NotEqual(DBNull.Value, cabecera["FechaCancelacion"]);

            AltaReparticionMercancia enlazada = Reparticion("TRA-P3");
            Assert.True(service.save(enlazada));
            // Only the in-memory status becomes P. Cancel is refused and the stored status stays
            // E.
            enlazada.Estatus = "P";
            Assert.False(service.Cancel(enlazada));
            Assert.Equal("E", db.Scalar("SELECT Estatus FROM Reparticiones WHERE Id = @id", DatabaseFixture.P("@id", enlazada.Id)));
            // A distribution with no lines is refused.
            Assert.False(service.save(new AltaReparticionMercancia { Proveedor = "PRV1" }));
            AltaReparticionMercancia sinProveedor = Reparticion("TRA-P4");
            // An empty supplier is refused, and none of its product rows are written.
            sinProveedor.Proveedor = "";
            Assert.False(service.save(sinProveedor));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Reparticiones_Productos WHERE Producto = 'TRA-P4'"));
        }

        /// <summary>
        /// Inserts an inventory row in which COSTO_PROM and ULT_COSTO both start at costo.
        /// </summary>
        private void Articulo(string clave, float exist, float costo)
        {
            db.Exec("INSERT INTO " + Inve + " (CVE_ART, DESCR, UNI_MED, EXIST, COSTO_PROM, ULT_COSTO, TIPO_ELE) VALUES (@c, 'Articulo', 'PZA', @e, @p, @p, 'P')",
                DatabaseFixture.P("@c", clave), DatabaseFixture.P("@e", exist), DatabaseFixture.P("@p", costo));
        }

        /// <summary>
        /// Builds an outgoing transfer from warehouse 12 to the given destination with fixed header
        /// values and the given lines; it may have no lines.
        /// </summary>
        private static AltaTraspasoSae Traspaso(int destino, params AltaTraspasoSae_Partida[] partidas)
        {
            var traspaso = new AltaTraspasoSae { Numero = 57, Descripcion = "Traspaso", Tipo = "S", NumeroAlmacen = 12, Sucursal = "Centro", NumeroAlmacenDestino = destino, TipoDocumento = "N", Observaciones = "" };
            foreach (AltaTraspasoSae_Partida partida in partidas) traspaso.Partidas.Add(partida);
            return traspaso;
        }

        /// <summary>
        /// A line with unit cost 5, price 8, pack 1 and warehouse 12. The expected importe and box
        /// total are derived from these values.
        /// </summary>
        private static AltaTraspasoSae_Partida Partida(string producto, float cantidad)
        {
            return new AltaTraspasoSae_Partida { Producto = producto, Descripcion = "Articulo", Cantidad = cantidad, CostoPorUnidad = 5, UnidadMedida = "PZA", UnidadEmpaque = 1, NumeroAlmacen = 12, Departamento = "D1", Precio = 8 };
        }

        /// <summary>
        /// Minimal object for updatePXR: only the receiving branch and one line holding the
        /// quantity and the distribution line id.
        /// </summary>
        private static AltaTraspasoSae Recibido(int destino, int idLinea, float cantidad)
        {
            var traspaso = new AltaTraspasoSae { NumeroAlmacenDestino = destino };
            traspaso.Partidas.Add(new AltaTraspasoSae_Partida { Cantidad = cantidad, IdProductoReparticion = idLinea });
            return traspaso;
        }

        /// <summary>
        /// A distribution with status E, order OC-7 and one product: CM 10, CB 5, FM 3, pack 12 at
        /// 2 per unit.
        /// </summary>
        private static AltaReparticionMercancia Reparticion(string producto)
        {
            var reparticion = new AltaReparticionMercancia { Proveedor = "PRV1", Observaciones = "", Estatus = "E", OrdenSae = "OC-7" };
            reparticion.Partidas.Add(new AltaReparticionMercancia_Producto { Producto = producto, Descripcion = "Articulo", CantidadCM = 10, CantidadCB = 5, CantidadFM = 3, UnidadMedida = "PZA", UnidadEmpaque = 12, UltimoCostoPorUnidad = 2 });
            return reparticion;
        }

        /// <summary>
        /// Builds prefix + type + consecutive from the first configuration row by Id. For example
        /// TPS, S and 1 give "TPSS1". Calling it after a save shows whether the consecutive moved.
        /// </summary>
        private string FolioSiguiente(string tipo)
        {
            var config = db.Rows("SELECT Folio, ConsecutivoFolio FROM ConfiguracionModuloTraspasos ORDER BY Id").First();
            return string.Format("{0}{1}{2}", config["Folio"], tipo, config["ConsecutivoFolio"]);
        }

        /// <summary>
        /// Current total stock of an article in INVE01.
        /// </summary>
        private double Exist(string clave)
        {
            return Convert.ToDouble(db.Scalar("SELECT EXIST FROM " + Inve + " WHERE CVE_ART = @c", DatabaseFixture.P("@c", clave)));
        }

        /// <summary>
        /// Stock of an article in one warehouse in MULT01.
        /// </summary>
        private double MultExist(string clave, int almacen)
        {
            return Convert.ToDouble(db.Scalar("SELECT EXIST FROM " + Mult + " WHERE CVE_ART = @c AND CVE_ALM = @a", DatabaseFixture.P("@c", clave), DatabaseFixture.P("@a", almacen)));
        }

        /// <summary>
        /// Runs a COUNT query with optional parameters and returns the result as an int.
        /// </summary>
        private int Count(string sql, params System.Data.SqlClient.SqlParameter[] parameters)
        {
            return Convert.ToInt32(db.Scalar(sql, parameters));
        }

        /// <summary>
        /// Takes an object so the raw value read from datos_empresa can be written back unchanged.
        /// </summary>
        private void Multialmacen(object activado)
        {
            db.Exec("UPDATE datos_empresa SET MultialmacenActivado = @a", DatabaseFixture.P("@a", activado));
        }
    }
}
