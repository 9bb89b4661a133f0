/*
 * Integration tests for product registration, price changes, the product-table back-up and price
 * bulletins, run against a database fixture. Each test calls a service or repository and then
 * reads the local, SAE and linked ERP tables directly through db.Scalar and db.Rows to check what
 * was written or rolled back. The constructor makes sure the folio counter row exists before any
 * test reads it. Tests that change datos_empresa settings or empty INVEERP restore them in finally
 * blocks, so later tests see the same setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Concrete;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// xUnit does not run test classes of the same collection in parallel with one another, which
    /// matters because these tests read and advance the same counter and settings rows.
    /// </summary>
    [Collection("db")]
    public class ProductoTests
    {
        private readonly DatabaseFixture db;
        /// <summary>
        /// Prefix that turns a table name into a three-part name in the linked ERP database, for
        /// example LinkedErp + ".dbo." + "INVEERP16".
        /// </summary>
        private static readonly string LinkedErp = DatabaseFixture.LinkedErp + ".dbo.";
        private static readonly string Sae = DatabaseFixture.Sae + ".dbo.";

        /// <summary>
        /// xUnit builds the class once per test, so this check runs before every test. It seeds the
        /// counter only when the table is empty, so an existing counter is kept.
        /// </summary>
        public ProductoTests(DatabaseFixture db)
        {
            this.db = db;
            // The single counter row of product and price-change folios.
            if (Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM FolioProducto")) == 0)
                db.Exec("INSERT INTO FolioProducto (Id, IdCambioPrecio) VALUES (100, 500)");
        }

        /// <summary>
        /// Minimo is derived as publico minus 1, so publico 10 gives 9. The fixed line, units,
        /// supplier P01, category C01 and buyer ANA are values the tests later assert.
        /// </summary>
        private static Producto NewProducto(string clave, float publico)
        {
            var producto = new Producto
            {
                DatosGenerales = new DatosGenerales { Clave = clave, Descripcion = "Articulo " + clave, Linea = "LIN1", UnidadEntrada = "pz", UnidadSalida = "caja", CodigoProdServ = "50000000" },
                PreciosYControl = new PreciosYControl { Costeo = "P", Publico = publico, Minimo = publico - 1, Precio2 = 2, Precio3 = 3, Precio4 = 4, Esquema = 1, Proveedor1 = "P01", Categoria = "C01" },
                RegistroYAcumulados = new RegistroYAcumulados(),
                DatosAdicionales = new DatosAdicionales { Comprador = "ANA", JefeDepartamento = "LUIS" }
            };
            return producto;
        }

        /// <summary>
        /// Almacenes(16, 23) yields two ALMACENES with CVE_ALM 16 and 23, in the order given.
        /// </summary>
        private static List<ALMACENES> Almacenes(params int[] claves)
        {
            return claves.Select(c => new ALMACENES { CVE_ALM = c }).ToList();
        }

        /// <summary>
        /// Table and column are formatted into the SQL text and only the key is bound as a
        /// parameter, so callers pass fixed table and column names only.
        /// </summary>
        private int Count(string table, string column, string clave)
        {
            return Convert.ToInt32(db.Scalar(string.Format("SELECT COUNT(*) FROM {0} WHERE {1} = @k", table, column), DatabaseFixture.P("@k", clave)));
        }

        [Fact]
        public void NewProductsAreRegisteredInEveryWarehouse()
        {
            // The expected folio is the counter plus one. Both products of the batch are checked
            // against this same value, so the whole batch takes a single folio and the counter
            // advances once.
            int folio = Convert.ToInt32(db.Scalar("SELECT Id FROM FolioProducto")) + 1;
            var usuario = new Usuario { Name = "prod" };
            ProductoServices service = ProductoServices.getInstance();

            // LOG_ERRORES is shown as the failure message when save returns false.
            Assert.True(service.save(usuario, new List<Producto> { NewProducto("PRDA1", 10), NewProducto("PRDA2", 20) }, Almacenes(16, 23)), service.LOG_ERRORES);

            Assert.Equal(folio, Convert.ToInt32(db.Scalar("SELECT Id FROM FolioProducto")));
            foreach (string clave in new[] { "PRDA1", "PRDA2" })
            {
                Assert.Equal(1, Count(Sae + "INVE01", "CVE_ART", clave));
                // Each product gets six price rows. The two MULT01 rows match the two warehouses
                // passed in.
                Assert.Equal(6, Count(Sae + "PRECIO_X_PROD01", "CVE_ART", clave));
                Assert.Equal("P01", db.Scalar("SELECT CVE_PROV FROM " + Sae + "PRVPROD01 WHERE CVE_ART = @k", DatabaseFixture.P("@k", clave)));
                Assert.Equal(2, Count(Sae + "MULT01", "CVE_ART", clave));
                // Each warehouse in the list gets its own INVEERP table row, named by its key.
                Assert.Equal(1, Count(LinkedErp + "INVEERP16", "CVE_ART", clave));
                Assert.Equal(1, Count(LinkedErp + "INVEERP23", "CVE_ART", clave));
                Assert.Equal(folio.ToString(), db.Scalar("SELECT Folio FROM HistorialRegistros WHERE ClaveForanea = @k", DatabaseFixture.P("@k", clave)));
                Assert.Equal(folio, Convert.ToInt32(db.Scalar("SELECT CLV_ALTA FROM inve_altas WHERE CLV_ART = @k", DatabaseFixture.P("@k", clave))));
            }
            // Price list 1 holds the product's Publico value, 10 for PRDA1.
            Assert.Equal(10.0, Convert.ToDouble(db.Scalar("SELECT PRECIO FROM " + Sae + "PRECIO_X_PROD01 WHERE CVE_ART = 'PRDA1' AND CVE_PRECIO = 1")));
            Assert.Equal("ANA", db.Scalar("SELECT Comprador FROM " + LinkedErp + "INVEERP16 WHERE CVE_ART = 'PRDA1'"));
            // The new-product record keeps the units as the INVE row has them.
            Assert.Equal("pz", db.Scalar("SELECT UNI_MED FROM inve_altas WHERE CLV_ART = 'PRDA1'"));
            Assert.Equal("caja", db.Scalar("SELECT UNI_ALT FROM inve_altas WHERE CLV_ART = 'PRDA1'"));

            // A batch with a key that already exists is refused and nothing of it stays.
            Assert.False(service.save(usuario, new List<Producto> { NewProducto("PRDA3", 30), NewProducto("PRDA1", 99) }, Almacenes(16, 23)));
            // PRDA3 comes before the duplicate in the list and still leaves no row, so the whole
            // batch is undone. PRDA1 keeps its earlier rows and its price stays 10, not 99.
            Assert.Equal(0, Count(Sae + "INVE01", "CVE_ART", "PRDA3"));
            Assert.Equal(1, Count(Sae + "INVE01", "CVE_ART", "PRDA1"));
            Assert.Equal(2, Count(Sae + "MULT01", "CVE_ART", "PRDA1"));
            Assert.Equal(10.0, Convert.ToDouble(db.Scalar("SELECT PRECIO FROM " + Sae + "PRECIO_X_PROD01 WHERE CVE_ART = 'PRDA1' AND CVE_PRECIO = 1")));
        }

        [Fact]
        public void OneFailingProductRollsBackTheWholeBatch()
        {
            ProductoServices service = ProductoServices.getInstance();
            // Warehouse 99 has no stock table, so the product cannot be written there.
            bool saved = service.save(new Usuario { Name = "prod" }, new List<Producto> { NewProducto("PRDB1", 10) }, Almacenes(16, 99));

            Assert.False(saved);
            // Every table the batch touches lacks PRDB1, including the table for warehouse 16,
            // which does exist.
            Assert.Equal(0, Count(Sae + "INVE01", "CVE_ART", "PRDB1"));
            Assert.Equal(0, Count(Sae + "MULT01", "CVE_ART", "PRDB1"));
            Assert.Equal(0, Count(LinkedErp + "INVEERP16", "CVE_ART", "PRDB1"));
            Assert.Equal(0, Count("HistorialRegistros", "ClaveForanea", "PRDB1"));
            Assert.Equal(0, Count("inve_altas", "CLV_ART", "PRDB1"));

            // The same instance goes on with a new transaction; the single-product save commits
            // when the caller finalizes.
            bool single = service.save(new Usuario { Name = "prod" }, NewProducto("PRDB2", 10), new FolioProducto { Folio = 7 }, Almacenes(26));
            // The assertions come after finalize, so rows and LOG_ERRORES are checked once the
            // transaction is closed.
            service.finalize(true, single);
            Assert.True(single, service.LOG_ERRORES);
            // The folio passed to the single-product save, not the counter, is what the history
            // row stores.
            Assert.Equal("7", db.Scalar("SELECT Folio FROM HistorialRegistros WHERE ClaveForanea = 'PRDB2'"));
            Assert.Equal(1, Count(LinkedErp + "INVEERP26", "CVE_ART", "PRDB2"));
        }

        /// <summary>A product of INVE01 with its public (1) and box (5) prices and supplier and category keys.</summary>
        private void InsertInve(string clave)
        {
            // EXIST 5 and the fixed FCH_ULTCOM timestamp are what the back-up test expects to see
            // copied. FCH_ULTVTA is left unset.
            db.Exec("INSERT INTO " + Sae + "INVE01 (CVE_ART, DESCR, LIN_PROD, UNI_MED, UNI_EMP, EXIST, FCH_ULTCOM, STATUS) VALUES (@k, 'Original', 'LIN1', 'pz', 10, 5, '2024-03-05 14:30:00', 'A')", DatabaseFixture.P("@k", clave));
            // List 1 is 90 and list 5 is 900, the values the price-change test starts from.
            db.Exec("INSERT INTO " + Sae + "PRECIO_X_PROD01 (CVE_ART, CVE_PRECIO, PRECIO) VALUES (@k, 1, 90), (@k, 5, 900)", DatabaseFixture.P("@k", clave));
            // Supplier and category keys share PRVPROD01. The price-change test tells them apart
            // by whether the key contains C.
            db.Exec("INSERT INTO " + Sae + "PRVPROD01 (CVE_ART, CVE_PROV, COSTO, T_ENTREGA) VALUES (@k, 'P01', 0, 0), (@k, 'C01', 0, 0)", DatabaseFixture.P("@k", clave));
        }

        [Fact]
        public void PriceChangeIsRecordedByFolioAndApplied()
        {
            InsertInve("PRDC1");
            db.Exec("INSERT INTO INVEERP (CVE_ART, DESCR, LIN_PROD) VALUES ('PRDC1', 'Original', 'LIN1')");
            // This is the current price-change counter, read before getUltimoFolio is called.
            int ultimo = Convert.ToInt32(db.Scalar("SELECT IdCambioPrecio FROM FolioProducto"));

            // getUltimoFolio both returns the next folio and stores it as the counter, as the next
            // two assertions show.
            FolioCambioPrecio folio = new SqlFolioCambioPrecioRepository().getUltimoFolio();
            Assert.Equal(ultimo + 1, folio.Folio);
            Assert.Equal(ultimo + 1, Convert.ToInt32(db.Scalar("SELECT IdCambioPrecio FROM FolioProducto")));

            // The assertions below expect list 1 to become 100 and list 5 to become 1000 after the
            // save, not the 90 and 900 given, so the stored prices are derived rather than copied.
            // The 1000 in list 5 matches the nuevo_p3 value later written to inve_cp.
            var cambio = new ProductoCambioPrecio
            {
                Folio = folio.Folio, Clave = "PRDC1", Descripcion = "Cambiado", PrecioLista = 80, MargenTeorico = 20, UnidadEmpaque = 10,
                Precio1 = 90, Precio3 = 900, LineaProduccion = "LIN2", UnidadMedida = "pz", UnidadAlta = "caja", ClaveEsquemaImpu = 2,
                ClvProv = "P02", ClvCatProv = "C02", CVE_PRODSERV = "50000000", Comprador = "ANA", JefeDepartamento = "LUIS"
            };
            var repository = new SqlProductoCambioPrecioRepository();
            // One save writes the change record and also updates INVE01, INVEERP, the price lists
            // and PRVPROD01 for the key.
            Assert.True(repository.save(cambio));

            // getBy returns the one change of this folio, with Precio1 read back as entered (90),
            // not the derived 100.
            ProductoCambioPrecio leido = Assert.Single(repository.getBy(folio.Folio));
            Assert.Equal("PRDC1", leido.Clave);
            Assert.Equal(90f, leido.Precio1);
            Assert.Equal("Cambiado", db.Scalar("SELECT DESCR FROM " + Sae + "INVE01 WHERE CVE_ART = 'PRDC1'"));
            Assert.Equal("LIN2", db.Scalar("SELECT LIN_PROD FROM INVEERP WHERE CVE_ART = 'PRDC1'"));
            Assert.Equal(100.0, Convert.ToDouble(db.Scalar("SELECT PRECIO FROM " + Sae + "PRECIO_X_PROD01 WHERE CVE_ART = 'PRDC1' AND CVE_PRECIO = 1")), 3);
            Assert.Equal(1000.0, Convert.ToDouble(db.Scalar("SELECT PRECIO FROM " + Sae + "PRECIO_X_PROD01 WHERE CVE_ART = 'PRDC1' AND CVE_PRECIO = 5")), 3);
            // The LIKE split works only because the test keys are P02 and C02: a supplier key
            // containing C would be taken for a category.
            Assert.Equal("P02", db.Scalar("SELECT CVE_PROV FROM " + Sae + "PRVPROD01 WHERE CVE_ART = 'PRDC1' AND CVE_PROV NOT LIKE '%C%'"));
            Assert.Equal("C02", db.Scalar("SELECT CVE_PROV FROM " + Sae + "PRVPROD01 WHERE CVE_ART = 'PRDC1' AND CVE_PROV LIKE '%C%'"));

            // The inve_cp record is built from the folio, the user name and the change. Its
            // nuevo_p3 carries the derived 1000.
            Assert.True(new SqlInveCPRepository().save(FactoryInveCP.createInstance(folio.Folio, "prod", cambio)));
            Assert.Equal(1000.0, Convert.ToDouble(db.Scalar("SELECT nuevo_p3 FROM inve_cp WHERE CLV_CP = @f AND clv_Art = 'PRDC1'", DatabaseFixture.P("@f", folio.Folio))), 3);

            // A change that comes from the point of sale sets the description and the public price.
            cambio.Descripcion = "Desde POS";
            cambio.Precio1 = 95;
            // Unlike save, this stores the given 95 as the list-1 price as it is, and replaces the
            // description.
            Assert.True(repository.updateFromBriletec(cambio));
            Assert.Equal("Desde POS", db.Scalar("SELECT DESCR FROM " + Sae + "INVE01 WHERE CVE_ART = 'PRDC1'"));
            Assert.Equal(95.0, Convert.ToDouble(db.Scalar("SELECT PRECIO FROM " + Sae + "PRECIO_X_PROD01 WHERE CVE_ART = 'PRDC1' AND CVE_PRECIO = 1")), 3);
            // A key that no table holds changes nothing and is reported as false.
            cambio.Clave = "PRDCX";
            Assert.False(repository.updateFromBriletec(cambio));
            Assert.False(repository.save(cambio));
        }

        [Fact]
        public void ProductTableIsBackedUp()
        {
            InsertInve("PRDD1");
            // This snapshot is taken because vaciarInventarioRespaldo empties INVEERP, as the
            // isEmpty assertion shows. The finally block reinserts these rows.
            List<Dictionary<string, object>> otros = db.Rows("SELECT * FROM INVEERP");
            var repository = new SqlRespaldoProductoRepository();
            try
            {
                repository.vaciarInventarioRespaldo();
                Assert.True(repository.isEmpty());

                // PRDD1 exists only in INVE01, so getProductos must read it from there.
                RespaldoProducto producto = repository.getProductos().Single(p => p.CveArt == "PRDD1");
                // respaldar returns 1 for the one product it copies into INVEERP.
                Assert.Equal(1, repository.respaldar(producto));

                Assert.False(repository.isEmpty());
                Dictionary<string, object> row = Assert.Single(db.Rows("SELECT * FROM INVEERP WHERE CVE_ART = 'PRDD1'"));
                Assert.Equal("Original", row["DESCR"]);
                Assert.Equal(5.0, Convert.ToDouble(row["EXIST"]));
                // The timestamp is compared to the second, so the copy must keep the time of day
                // as well as the date.
                Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), Convert.ToDateTime(row["FCH_ULTCOM"]));
                // A column left unset in INVE01 stays NULL in the copy.
                Assert.Equal(DBNull.Value, row["FCH_ULTVTA"]);
            }
            finally
            {
                // Puts back the rows that the back-up emptied.
                repository.vaciarInventarioRespaldo();
                // The second vaciarInventarioRespaldo also removes the PRDD1 copy. Each saved row
                // is then reinserted with bracketed column names and values bound as @p0, @p1 and
                // so on in column order. For example, CVE_ART and DESCR give "INSERT INTO INVEERP
                // ([CVE_ART],[DESCR]) VALUES (@p0,@p1)".
                foreach (Dictionary<string, object> otro in otros)
                {
                    List<string> columns = otro.Keys.ToList();
                    db.Exec(string.Format("INSERT INTO INVEERP ([{0}]) VALUES ({1})", string.Join("],[", columns), string.Join(",", columns.Select((c, i) => "@p" + i))),
                        columns.Select((c, i) => DatabaseFixture.P("@p" + i, otro[c])).ToArray());
                }
            }
        }
    
        /// <summary>
        /// Every bulletin applies to branch 16. Each product has a normal price of 20, an offer
        /// price of 15, and runs from today to a week later.
        /// </summary>
        private static BoletinUnico NewBoletin(params string[] claves)
        {
            var boletin = new BoletinUnico { AplicaSucursal16 = true };
            foreach (string clave in claves)
                boletin.Productos.Add(new BoletinUnico_Producto { CVE_ART = clave, DESCR = "Articulo " + clave, AplicaSucursal16 = true, PrecioNormal = 20, Preciaso = 15, FechaInicio = DateTime.Today, FechaFin = DateTime.Today.AddDays(7) });
            return boletin;
        }

        [Fact]
        public void PriceBulletinIsCreatedLocallyAndCentrally()
        {
            // Bulletin folios are BUP plus the new Id: with a largest Id of 4, the folio expected
            // is BUP5.
            int id = Convert.ToInt32(db.Scalar("SELECT COALESCE(MAX(Id), 0) FROM Boletines")) + 1;
            BupServices service = BupServices.getInstance();
            BoletinUnico boletin = NewBoletin("PRDE1", "PRDE2");

            Assert.True(service.save(boletin), service.LOG_ERRORES);

            Assert.Equal("BUP" + id, db.Scalar("SELECT Folio FROM Boletines WHERE UUID = @u", DatabaseFixture.P("@u", boletin.UUID)));
            Assert.Equal(2, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM Boletines B JOIN Boletines_Productos P ON P.BoletinId = B.Id WHERE B.UUID = @u", DatabaseFixture.P("@u", boletin.UUID))));
            // The central copy in the linked database carries the same UUID, the branch-16 flag
            // and both product rows.
            Assert.Equal(2, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM " + LinkedErp + "Boletines B JOIN " + LinkedErp + "Boletines_Productos P ON P.BoletinId = B.Id WHERE B.UUID = @u AND B.AplicaSucursal16 = 1", DatabaseFixture.P("@u", boletin.UUID))));
            BoletinUnico creado = service.getBoletinesCreados().Single(b => b.UUID == boletin.UUID);
            Assert.Equal(new[] { "PRDE1", "PRDE2" }, creado.Productos.Select(p => p.CVE_ART).OrderBy(c => c));
            // Both products have an offer price of 15, so reading Productos[0] holds whatever
            // order they come back in.
            Assert.Equal(15f, creado.Productos[0].Preciaso);

            // A bulletin with no branch or no products is refused and nothing is written.
            BoletinUnico sinSucursal = NewBoletin("PRDE3");
            sinSucursal.AplicaSucursal16 = false;
            Assert.False(service.save(sinSucursal));
            // The messages are compared word for word, so changing their text in the service
            // breaks these assertions.
            Assert.Equal("Debe seleccionar alguna sucursal de destino.", service.LOG_ERRORES);
            BoletinUnico sinProductos = NewBoletin();
            Assert.False(service.save(sinProductos));
            Assert.Equal("No existen productos para realizar esta acción.", service.LOG_ERRORES);
            // Neither refused bulletin leaves a local row.
            Assert.Equal(0, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM Boletines WHERE UUID IN (@a, @b)", DatabaseFixture.P("@a", sinSucursal.UUID), DatabaseFixture.P("@b", sinProductos.UUID))));

            // When the central copy fails, the local one is rolled back.
            try
            {
                // DB_LINKED names the linked database used for the central copy. Pointing it at
                // SIN_MATRIZ makes that write fail.
                db.Exec("UPDATE datos_empresa SET DB_LINKED = 'SIN_MATRIZ'");
                BoletinUnico sinCentral = NewBoletin("PRDE4");
                Assert.False(service.save(sinCentral));
                Assert.Equal(0, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM Boletines WHERE UUID = @u", DatabaseFixture.P("@u", sinCentral.UUID))));
            }
            finally
            {
                // The value is restored from the fixture's LinkedErp rather than from a value read
                // beforehand.
                db.Exec("UPDATE datos_empresa SET DB_LINKED = @l", DatabaseFixture.P("@l", DatabaseFixture.LinkedErp));
            }
        }

        [Fact]
        public void CentralBulletinIsReceivedOnce()
        {
            string uuid = Guid.NewGuid().ToString();
            // One more local bulletin, so the local Id of the received one differs from its central Id.
            db.Exec("INSERT INTO Boletines (Folio, UUID, FechaElaboracion, AplicaSucursal16, AplicaSucursal23, AplicaSucursal26) VALUES ('BUPL1', @u, '2024-05-01', 0, 0, 0)", DatabaseFixture.P("@u", Guid.NewGuid().ToString()));
            // The central bulletin applies to branches 16 and 26, and its single product row is
            // linked to it through remoteId.
            db.Exec("INSERT INTO " + LinkedErp + "Boletines (Folio, UUID, FechaElaboracion, AplicaSucursal16, AplicaSucursal23, AplicaSucursal26) VALUES ('BUPC1', @u, '2024-05-01', 1, 0, 1)", DatabaseFixture.P("@u", uuid));
            int remoteId = Convert.ToInt32(db.Scalar("SELECT Id FROM " + LinkedErp + "Boletines WHERE UUID = @u", DatabaseFixture.P("@u", uuid)));
            db.Exec("INSERT INTO " + LinkedErp + "Boletines_Productos (BoletinId, CVE_ART, DESCR, AplicaSuc16, AplicaSuc23, AplicaSuc26, FechaInicio, FechaFin, PrecioNormal, Preciaso, AnunciarComo, Observaciones) " +
                    "VALUES (@id, 'PRDF1', 'Articulo PRDF1', 1, 0, 1, '2024-05-02', '2024-05-09', 20, 15, 'Oferta', '')", DatabaseFixture.P("@id", remoteId));
            // The current default warehouse is kept so the finally block can put it back.
            object almacen = db.Scalar("SELECT AlmacenDefault FROM datos_empresa");
            try
            {
                // The default warehouse is the branch number.
                db.Exec("UPDATE datos_empresa SET AlmacenDefault = 16");
                RecepcionBupServices service = RecepcionBupServices.getInstance();

                // getFromRemote still lists the bulletin, and exist finds no local row with its
                // UUID.
                BoletinUnico boletin = service.getFromRemote().Single(b => b.UUID == uuid);
                Assert.False(service.exist(uuid));
                Assert.True(service.save(boletin), service.getLogErrores());

                Dictionary<string, object> local = Assert.Single(db.Rows("SELECT * FROM Boletines WHERE UUID = @u", DatabaseFixture.P("@u", uuid)));
                // The central folio is kept as it is.
                Assert.Equal("BUPC1", local["Folio"]);
                // The local row gets its own Id, and its product row is linked to that local Id,
                // not to remoteId.
                Assert.NotEqual(remoteId, Convert.ToInt32(local["Id"]));
                Dictionary<string, object> producto = Assert.Single(db.Rows("SELECT * FROM Boletines_Productos WHERE BoletinId = @id", DatabaseFixture.P("@id", local["Id"])));
                Assert.Equal("PRDF1", producto["CVE_ART"]);
                Assert.Equal(15.0, Convert.ToDouble(producto["Preciaso"]));
                // The central row is marked processed for branch 16, the default warehouse, which
                // is why getFromRemote no longer returns it.
                Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT ProcesadoSucursal16 FROM " + LinkedErp + "Boletines WHERE Id = @id", DatabaseFixture.P("@id", remoteId))));
                Assert.True(service.exist(uuid));
                Assert.DoesNotContain(service.getFromRemote(), b => b.UUID == uuid);

                // The same bulletin is not taken in twice.
                Assert.False(service.save(boletin));
                // The second save is refused, and its error text contains "ya existe".
                Assert.Contains("ya existe", service.getLogErrores());
            }
            finally
            {
                // The saved value is put back even when an assertion fails.
                db.Exec("UPDATE datos_empresa SET AlmacenDefault = @a", DatabaseFixture.P("@a", almacen));
            }
        }
    }
}
