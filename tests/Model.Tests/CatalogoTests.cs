/*
 * Tests the catalogue repositories against the shared test database. Each test seeds or saves its
 * own rows, using CAT keys and numbers starting with 73, then calls one repository and checks both
 * the objects it returns and the columns it stores. Reads that must bypass the repository go
 * through the fixture's Scalar and Rows helpers, with Value binding the parameters. Tests that
 * change shared counters or company settings (TBLCONTROL01, datos_empresa) take a snapshot first
 * and write it back in a finally block, so the other tests in the db collection see those values
 * as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Entities;
using Xunit;

namespace Model.Tests
{
    /// <summary>Job 23: customers, suppliers and the catalogues, each through its repository as the program builds it.</summary>
    [Collection("db")]
    public class CatalogoTests
    {
        /// <summary>
        /// The fixture that xUnit shares across the "db" collection; tests in one collection do not
        /// run in parallel with each other.
        /// </summary>
        private readonly DatabaseFixture db;
        /// <summary>
        /// Prefix that qualifies SAE tables by database and schema, as in Sae + "TBLCONTROL01". The
        /// program's own tables (CATALOGO_CLIENTES, Mayoristas, SEPOMEX, departamentos) are named
        /// without it.
        /// </summary>
        private static readonly string Sae = DatabaseFixture.Sae + ".dbo.";

        /// <summary>
        /// xUnit builds a new instance for each test and passes it the one fixture of the
        /// collection.
        /// </summary>
        public CatalogoTests(DatabaseFixture db)
        {
            this.db = db;
        }

        private object Value(string sql, params object[] values)
        {
            return db.Scalar(sql, values.Select((v, i) => DatabaseFixture.P("@p" + i, v)).ToArray());
        }

        [Fact]
        public void CustomersAreCapturedFoundAndUpdated()
        {
            var repository = new SqlClienteErpRepository();
            // A head-office customer whose key has five characters, so the padding that save
            // applies can be seen.
            var cliente = new ClienteErp { CLAVE = "CATC1", NOMBRE = "Ferreteria Catalogo", TIPO_EMPRESA = ClienteErp.TIPO_MATRIZ, DIASCRED = 15, TIPO_CLIENTE = "MAYOREO" };

            // save pads the key in place on the object: CATC1 becomes right-aligned to ten
            // characters, five spaces and then the key.
            Assert.True(repository.save(cliente));
            Assert.Equal("     CATC1", cliente.CLAVE);
            // A lookup still finds the padded row when the key has stray spaces around it. A
            // customer saved as its own head office gets its own padded key in MATRIZ.
            ClienteErp leido = repository.getClienteByClave(" CATC1 ");
            Assert.Equal("Ferreteria Catalogo", leido.NOMBRE);
            Assert.Equal("     CATC1", leido.MATRIZ);
            Assert.Equal(15, repository.getDiasCredito("CATC1"));
            Assert.False(repository.isEmpty());

            // updateSaldo writes the balance directly. The column is checked to three decimals
            // because it is read back as a double.
            Assert.True(repository.updateSaldo("CATC1", 250.5f));
            Assert.Equal(250.5, Convert.ToDouble(Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = @p0", "     CATC1")), 3);
            leido.NOMBRE = "Ferreteria Centro";
            leido.TIPO_CLIENTE = "MENUDEO";
            // leido was read before updateSaldo, so the balance still being 250.5 after this
            // update shows that update leaves SALDO as updateSaldo set it.
            Assert.True(repository.update(leido));
            Assert.Equal("MENUDEO", repository.getTipoCliente("CATC1"));
            Assert.Equal(250.5f, repository.getClienteByClave("CATC1").SALDO);

            Assert.Contains(repository.searchClientesNombre("Centro"), c => c.CLAVE == "     CATC1");
            // Key search matches part of the key: "ATC1" finds "     CATC1".
            Assert.Contains(repository.searchClientesClave("ATC1"), c => c.CLAVE == "     CATC1");
            Assert.Contains(repository.getClientes(), c => c.NOMBRE == "Ferreteria Centro");
            // For a missing key, the lookup returns null and update returns false instead of
            // throwing.
            Assert.Null(repository.getClienteByClave("CATNADA"));
            Assert.False(repository.update(new ClienteErp { CLAVE = "CATNADA" }));
        }

        [Fact]
        public void SaeCustomerIsImported()
        {
            // An SAE record with two leading spaces in its key, a MinValue payment date and a
            // fractional credit limit, to test how import maps each of these.
            var sae = new ClienteSae { CLAVE = "  CATC2", NOMBRE = "Abarrotes Importados", CRUZAMIENTO = "Calle 10", DIASCRED = 30, LIMCRED = 15000.5f, SALDO = 12, ULT_PAGOF = DateTime.MinValue, FCH_ULTCOM = new DateTime(2024, 3, 5) };

            Assert.True(new SqlClienteErpRepository().import(sae));

            // import keeps the key exactly as the SAE record had it, with two spaces, so the raw
            // query must match '  CATC2'.
            var row = db.Rows("SELECT * FROM CATALOGO_CLIENTES WHERE CLAVE = '  CATC2'").Single();
            Assert.Equal("Abarrotes Importados", row["NOMBRE"]);
            // The SAE field CRUZAMIENTO is stored in the CRUZAMIENTOS column.
            Assert.Equal("Calle 10", row["CRUZAMIENTOS"]);
            Assert.Equal(15000.5, Convert.ToDouble(row["LIMCRED"]));
            // DateTime.MinValue is stored as NULL, while a real date is stored unchanged.
            Assert.Equal(DBNull.Value, row["ULT_PAGOF"]);
            Assert.Equal(new DateTime(2024, 3, 5), Convert.ToDateTime(row["FCH_ULTCOM"]));
            // The bare key still finds the row that was stored with two leading spaces. The column
            // holds 15000.5, but reading it back through the repository gives 15000.
            Assert.Equal(30, new SqlClienteErpRepository().getDiasCredito("CATC2"));
            Assert.Equal(15000, new SqlClienteErpRepository().getClienteByClave("CATC2").LIMCRED);
        }

        [Fact]
        public void CustomerAndSupplierDocumentsRoundTripAsXml()
        {
            // Both repositories write the same path in turn. The supplier document overwrites the
            // customer one, so each file is read before the next write.
            string path = Path.Combine(db.DataDir, "catalogo-cliente.xml");
            var clientes = new XmlDocumentClienteErpRepository();
            Assert.True(clientes.saveAsXml(new ClienteErp { CLAVE = "CATX1", NOMBRE = "Cliente XML", SALDO = 10.5f, DIASCRED = 7 }, path));
            ClienteErp cliente = clientes.fileXmlToObject(path);
            Assert.Equal("Cliente XML", cliente.NOMBRE);
            Assert.Equal(10.5f, cliente.SALDO);
            Assert.Equal(7, cliente.DIASCRED);

            var proveedores = new XmlDocumentProveedorErpRepository();
            Assert.True(proveedores.saveAsXml(new ProveedorErp { CLAVE = "CATP9", NOMBRE = "Proveedor XML", DIASCRED = 45 }, path));
            ProveedorErp proveedor = proveedores.fileXmlToObject(path);
            Assert.Equal("Proveedor XML", proveedor.NOMBRE);
            Assert.Equal(45, proveedor.DIASCRED);

            // A missing file or a broken document gives null.
            Assert.Null(clientes.fileXmlToObject(Path.Combine(db.DataDir, "no-existe.xml")));
            Assert.Null(proveedores.xmlToObject("<ProveedorErp><CLAVE>"));
        }

        [Fact]
        public void ReplicationLogKeepsPendingEntriesUntilProcessed()
        {
            var repository = new SqlRegistroReplicaProvClieRepository();
            // No Fecha is given; save stamps the entry with the current moment, which the Today
            // check below confirms.
            Assert.True(repository.save(new RegistroReplicaProvClie { Folio = "CATR1", TipoEntidad = TipoEntidadProvClie.Proveedor, TipoAccion = TipoAccionProvClie.Update, Tag = "prov" }));

            // A search must match folio, entity and action together. The same folio searched as a
            // Cliente entry is not found.
            RegistroReplicaProvClie registro = repository.searchRegistro("CATR1", TipoEntidadProvClie.Proveedor, TipoAccionProvClie.Update);
            Assert.Equal("prov", registro.Tag);
            Assert.Equal(DateTime.Today, registro.Fecha.Date);
            Assert.Null(repository.searchRegistro("CATR1", TipoEntidadProvClie.Cliente, TipoAccionProvClie.Update));

            // getRegistros lists the pending entries. Once TipoProcesado is set to No and saved,
            // the entry drops out of that list.
            RegistroReplicaProvClie pendiente = repository.getRegistros().Single(r => r.Folio == "CATR1");
            pendiente.TipoProcesado = TipoProcesadoProvClie.No;
            Assert.True(repository.update(pendiente));
            Assert.DoesNotContain(repository.getRegistros(), r => r.Folio == "CATR1");
            // An entry that is saved already marked No never appears among the pending ones.
            Assert.True(repository.save(new RegistroReplicaProvClie { Folio = "CATR2", TipoEntidad = TipoEntidadProvClie.Cliente, TipoAccion = TipoAccionProvClie.Update, TipoProcesado = TipoProcesadoProvClie.No, Tag = "clie" }));
            Assert.DoesNotContain(repository.getRegistros(), r => r.Folio == "CATR2");
        }

        [Fact]
        public void ControlCountersAreReadAndWritten()
        {
            // These are the counter ids the three control repositories use. Any missing one is
            // inserted at 0, so the snapshot below has an entry for each id.
            var ids = new[] { 0, 12, 32, 44, 55, 56, 58, 62 };
            foreach (int id in ids)
                db.Exec("INSERT INTO " + Sae + "TBLCONTROL01 (ID_TABLA, ULT_CVE) SELECT @id, 0 WHERE NOT EXISTS (SELECT 1 FROM " + Sae + "TBLCONTROL01 WHERE ID_TABLA = @id)", DatabaseFixture.P("@id", id));
            // Snapshot of every counter, keyed by ID_TABLA. The finally block restores it whatever
            // the assertions do.
            var antes = db.Rows("SELECT ID_TABLA, ULT_CVE FROM " + Sae + "TBLCONTROL01").ToDictionary(r => Convert.ToInt32(r["ID_TABLA"]), r => Convert.ToInt32(r["ULT_CVE"]));
            // Reads one counter straight from the table, so the values the repositories write can
            // be checked without going through them.
            Func<int, int> stored = id => Convert.ToInt32(Value("SELECT ULT_CVE FROM " + Sae + "TBLCONTROL01 WHERE ID_TABLA = @p0", id));
            try
            {
                // The customer control repository reads and writes counter 0; update stores the
                // value it is given.
                var clientes = new SqlTblControlClieRepository();
                Assert.Equal(antes[0], clientes.getTblControl().Clave);
                Assert.True(clientes.update(antes[0] + 1));
                Assert.Equal(antes[0] + 1, clientes.getTblControl().Clave);

                // The supplier control repository uses counter 12; update writes old + 3 exactly
                // as given.
                var proveedores = new SqlTblControlProvRepository();
                Assert.Equal(antes[12], proveedores.getTblControl().Clave);
                Assert.True(proveedores.update(antes[12] + 3));
                Assert.Equal(antes[12] + 3, stored(12));

                // Counters 58 and 62 come back advanced by one, and saving writes that value.
                var control = new SqlTblControlRepository();
                TblControl tbl = control.getTblControl();
                Assert.Equal(antes[44], tbl.UltimoMovimientoKardex);
                Assert.Equal(antes[58] + 1, tbl.UltimoDatoMostrador);
                Assert.Equal(antes[62] + 1, tbl.UltimoFolioCveBita);
                // After updateConsecutivos and update, counter 32 is stored one higher than
                // before, 58 is stored at the value read (already one higher), and 44 is written
                // back unchanged.
                tbl.updateConsecutivos();
                Assert.True(control.update(tbl));
                Assert.Equal(antes[32] + 1, stored(32));
                Assert.Equal(antes[58] + 1, stored(58));
                Assert.Equal(antes[44], stored(44));
            }
            finally
            {
                // Puts every counter back to its snapshot, so counters the test advanced are not
                // left that way.
                foreach (int id in ids)
                    db.Exec("UPDATE " + Sae + "TBLCONTROL01 SET ULT_CVE = @v WHERE ID_TABLA = @id", DatabaseFixture.P("@v", antes[id]), DatabaseFixture.P("@id", id));
            }
        }

        [Fact]
        public void SupplierCategoriesAreKept()
        {
            var repository = new SqlCategoriaProveedorRepository();
            // Save, Update and Delete are capitalised in this repository, while exist, getBy and
            // getCategorias are not.
            Assert.True(repository.Save(new CategoriaProveedor { Clave = "CATK1", Descripcion = "Herramienta" }));
            Assert.True(repository.exist("CATK1"));
            Assert.Contains(repository.getCategorias(), c => c.Clave == "CATK1" && c.Descripcion == "Herramienta");

            Assert.True(repository.Update(new CategoriaProveedor { Clave = "CATK1", Descripcion = "Ferreteria" }));
            Assert.Equal("Ferreteria", repository.getBy("CATK1").Descripcion);

            // Delete matches on Clave only. A second delete of the same key finds nothing and
            // returns false.
            Assert.True(repository.Delete(new CategoriaProveedor { Clave = "CATK1" }));
            Assert.False(repository.exist("CATK1"));
            Assert.Null(repository.getBy("CATK1"));
            Assert.False(repository.Delete(new CategoriaProveedor { Clave = "CATK1" }));
        }

        [Fact]
        public void WholesalersAndTheirPriceListsAreKept()
        {
            // The wholesaler is inserted by SQL. Its Id is read back as the highest Id for this
            // supplier key, in case earlier runs left rows with the same key.
            db.Exec("INSERT INTO Mayoristas (ClaveProveedor, Descripcion, FechaModificacion) VALUES ('CATP1', 'Mayorista catalogo', @f)", DatabaseFixture.P("@f", new DateTime(2024, 1, 2)));
            int id = Convert.ToInt32(Value("SELECT MAX(Id) FROM Mayoristas WHERE ClaveProveedor = 'CATP1'"));
            var mayoristas = new SqlMayoristaRepository();
            Assert.Contains(mayoristas.getAll(), m => m.Id == id);
            Mayorista mayorista = mayoristas.getById(id);
            Assert.Equal(new DateTime(2024, 1, 2), mayorista.FechaModificacion);
            mayorista.Descripcion = "Mayorista del sur";
            Assert.True(mayoristas.update(mayorista));
            Assert.Equal("Mayorista del sur", mayoristas.getById(id).Descripcion);
            // An id that does not exist gives null.
            Assert.Null(mayoristas.getById(-1));

            var productos = new SqlMayoristaProveedorProductoRepository();
            // Only some discount fields are set. Descuento6 shows that the last discount field
            // round-trips along with price, units and supplier code.
            Assert.True(productos.save(new MayoristaProveedorProducto { MayoristaId = id, CveArt = "CATA1", PrecioLista = 120, Descuento1 = 10, Descuento6 = 2, UnidadesEstandar = "caja", CLVPRV = "X-1" }));
            Assert.True(productos.save(new MayoristaProveedorProducto { MayoristaId = id, CveArt = "CATA2", PrecioLista = 80, UnidadesEstandar = "pz", CLVPRV = "X-2" }));
            // The list is sorted by CveArt before the comparison, so the test does not depend on
            // the order the repository returns.
            var lista = productos.getProductosBy(id).OrderBy(p => p.CveArt).ToList();
            Assert.Equal(new[] { "CATA1", "CATA2" }, lista.Select(p => p.CveArt));
            Assert.Equal(120f, lista[0].PrecioLista);
            Assert.Equal(2f, lista[0].Descuento6);
            Assert.Equal("caja", lista[0].UnidadesEstandar);
            Assert.Equal("X-2", lista[1].CLVPRV);

            // deleteAllBy returns true when it removed rows and false when the wholesaler had none
            // left.
            Assert.True(productos.deleteAllBy(id));
            Assert.Empty(productos.getProductosBy(id));
            Assert.False(productos.deleteAllBy(id));
        }

        [Fact]
        public void SupplierKeyOfAProductIsReplaced()
        {
            var repository = new SqlClaveProveedorProductoRepository();
            // Saving a second supplier for the same article replaces the first: PRVPROD01 keeps a
            // single row, now holding CATP2.
            Assert.True(repository.save(new ClaveProveedorProducto { ClaveArticulo = "CATA3", ClaveProveedor = "CATP1" }));
            Assert.True(repository.save(new ClaveProveedorProducto { ClaveArticulo = "CATA3", ClaveProveedor = "CATP2" }));

            Assert.Equal("CATP2", db.Rows("SELECT CVE_PROV FROM " + Sae + "PRVPROD01 WHERE CVE_ART = 'CATA3'").Single()["CVE_PROV"]);
            Assert.Equal("CATP2", repository.getBy("CATA3").ClaveProveedor);
            // An article with no supplier key gives an object with an empty ClaveProveedor, not
            // null.
            Assert.Equal("", repository.getBy("CATNADA").ClaveProveedor);
        }

        [Fact]
        public void PriceWithMarginFollowsThePolicies()
        {
            // Six policies: seller, line and customer ones for the CatMostrador sale type; an
            // inactive line policy (Estatus 0, margin 90); a credit policy with an empty filter;
            // and a second seller policy at 12.5.
            db.Exec("INSERT INTO Politicas_de_Descuento (Folio, Vigencia, Filtro, Estatus, Tipo_venta, Tipo_filtro, Margen) VALUES " +
                    "(7301, 'Siempre', 'CATV1', 1, 'CatMostrador', 'Vendedor', 20), " +
                    "(7302, 'Mensual', 'CATL1', 1, 'CatMostrador', 'Linea de producto', 25), " +
                    "(7303, 'Siempre', 'CATC9', 1, 'CatMostrador', 'Cliente', 50), " +
                    "(7304, 'Mensual', 'CATL2', 0, 'CatMostrador', 'Linea de producto', 90), " +
                    "(7305, 'Mensual', '', 1, 'CatCredito', '', 60), " +
                    "(7306, 'Siempre', 'CATV2', 1, 'CatMostrador', 'Vendedor', 12.5)");
            var repository = new SqlPoliticaDeDescuentoRepository();
            var mostrador = new TipoVenta { Clave = 5, Descripcion = "CatMostrador" };

            // Seller first, then line, then customer; an inactive policy is ignored.
            Assert.Equal(125f, repository.getPrecioConMargen(mostrador, 100, "CATV1", "CATL1", "CATC9"), 3);
            // The margin is applied as price / (1 − margin / 100). Seller CATV1 at 20 gives 100 /
            // 0.8 = 125, and seller CATV2 at 12.5 gives 100 / 0.875 ≈ 114.29.
            Assert.Equal(100f / 0.875f, repository.getPrecioConMargen(mostrador, 100, "CATV2", "CATL1", "CATC9"), 3);
            // Seller CATV0 has no policy, so line CATL1 at 25 applies: 100 / 0.75 ≈ 133.33.
            Assert.Equal(100f / 0.75f, repository.getPrecioConMargen(mostrador, 100, "CATV0", "CATL1", "CATC9"), 3);
            // The policy for line CATL2 is inactive, so the search falls through to customer CATC9
            // at 50: 100 / 0.5 = 200.
            Assert.Equal(200f, repository.getPrecioConMargen(mostrador, 100, "CATV0", "CATL2", "CATC9"), 3);

            // Type 2 looks among the non-"Siempre" policies of its description when it has no "Siempre" one.
            Assert.Equal(250f, repository.getPrecioConMargen(new TipoVenta { Clave = 2, Descripcion = "CatCredito" }, 100, "", "", ""), 3);
            // With no policy the price passes unchanged.
            Assert.Null(repository.getMargen(new TipoVenta { Clave = 2, Descripcion = "CatSinPolitica" }, "", "", ""));
            // In the credit case above, the 60 margin gives 100 / 0.4 = 250. Here getMargen finds
            // nothing and the price of 100 is returned as it is.
            Assert.Equal(100f, repository.getPrecioConMargen(new TipoVenta { Clave = 2, Descripcion = "CatSinPolitica" }, 100, "", "", ""));
        }

        [Fact]
        public void TaxSchemesAreFoundByKeyAndByProduct()
        {
            // Scheme 7301 has IMPUESTO1 8 and IMPUESTO4 16, which getEsquemas reports as Ieps and
            // Iva. Article CATE1 points to the scheme through CVE_ESQIMPU, which getByProducto
            // follows.
            db.Exec("INSERT INTO " + Sae + "IMPU01 (CVE_ESQIMPU, DESCRIPESQ, IMPUESTO1, IMPUESTO4) VALUES (7301, 'Cat IEPS', 8, 16)");
            db.Exec("INSERT INTO " + Sae + "INVE01 (CVE_ART, DESCR, CVE_ESQIMPU) VALUES ('CATE1', 'Articulo esquema', 7301)");
            var repository = new SqlEsquemaRepository();

            Assert.Contains(repository.getEsquemas(), e => e.Clave == "7301" && e.Iva == 16 && e.Ieps == 8);
            Assert.True(repository.exist("7301"));
            Assert.False(repository.exist("7399"));
            Assert.Equal("Cat IEPS", repository.getByEsquema("7301").Descripcion);
            Esquema esquema = repository.getByProducto("CATE1");
            Assert.Equal("7301", esquema.Clave);
            // The two rates compound rather than add: 100 × 1.08 = 108, then × 1.16 = 125.28, not
            // the 124 a sum of rates would give.
            Assert.Equal(125.28f, esquema.calcularTotalConImpuestos(100), 3);
            // An unknown product gives null.
            Assert.Null(repository.getByProducto("CATNADA"));
        }

        [Fact]
        public void ProductLinesAreSavedAndFound()
        {
            var repository = new SqlLineaProductoRepository();
            // The description contains an apostrophe, so the round trip checks that the quote
            // survives the write.
            Assert.True(repository.save(new LineaProducto { Linea = "CATL1", Descripcion = "Linea D'Leon", CuentaContable = "1100" }));

            Assert.True(repository.exist("CATL1"));
            LineaProducto linea = repository.getLineaBy("CATL1");
            Assert.Equal("Linea D'Leon", linea.Descripcion);
            Assert.Equal("1100", linea.CuentaContable);
            // save also writes N into ESUNGPO of the CLIN01 row.
            Assert.Equal("N", db.Scalar("SELECT ESUNGPO FROM " + Sae + "CLIN01 WHERE CVE_LIN = 'CATL1'"));
            Assert.Contains(repository.search(), l => l.Linea == "CATL1");
            Assert.False(repository.exist("CATL9"));
            Assert.Null(repository.getLineaBy("CATL9"));
        }

        [Fact]
        public void DepartmentsLeaveOutAreaR()
        {
            // Both departments are inserted, but CAT2 has area 'R' and must not be listed.
            db.Exec("INSERT INTO departamentos (num_reg, num_depto, desc_depto, area_depto, iva_depto) VALUES (731, 'CAT1', 'Catalogo', 'CTA', 16), (732, 'CAT2', 'Reservado', 'R', 0)");

            var departamentos = new SqlDepartamentoRepository().getDepartamentos().ToList();

            Departamento departamento = departamentos.Single(d => d.NumeroDepartamento == "CAT1");
            Assert.Equal(731, departamento.NumeroReg);
            Assert.Equal(16f, departamento.Iva);
            Assert.DoesNotContain(departamentos, d => d.NumeroDepartamento == "CAT2");
        }

        [Fact]
        public void BranchesComeFromTheCompanySettings()
        {
            // Snapshot of the three branch columns, written back in the finally block.
            var antes = db.Rows("SELECT Sucursal1, Sucursal2, Sucursal3 FROM datos_empresa").Single();
            try
            {
                db.Exec("UPDATE datos_empresa SET Sucursal1 = '16', Sucursal2 = '23', Sucursal3 = NULL");
                // The three columns come back in order, and the NULL Sucursal3 comes back as an
                // empty string.
                Assert.Equal(new[] { "16", "23", "" }, new SqlSucursalRepository().getSucursales());
            }
            finally
            {
                db.Exec("UPDATE datos_empresa SET Sucursal1 = @a, Sucursal2 = @b, Sucursal3 = @c",
                    DatabaseFixture.P("@a", antes["Sucursal1"]), DatabaseFixture.P("@b", antes["Sucursal2"]), DatabaseFixture.P("@c", antes["Sucursal3"]));
            }
        }

        [Fact]
        public void PostalCodesNarrowFromStateToCode()
        {
            // Mixed-case names with accents, a municipality with a NULL city, and a Mérida in a
            // second state, to test how the lookups normalise and filter.
            db.Exec("INSERT INTO SEPOMEX (ESTADO, MUNICIPIO, CIUDAD, COLONIA, CODIGO_POSTAL) VALUES " +
                    "('CatEstado', 'Mérida', 'Mérida', 'Centro', '97000'), ('CatEstado', 'Mérida', 'Mérida', 'García Ginerés', '97070'), " +
                    "('CatEstado', 'Umán', NULL, 'Xtepén', '97390'), ('CatOtroEstado', 'Mérida', 'Mérida', 'Otra', '01000')");
            var repository = new SqlSepomexRepository();

            // Names come back in upper case without accents, while the state passed in can keep
            // its stored mixed case.
            Assert.Contains(repository.getEstados(), s => s.Estado == "CATESTADO");
            Assert.Equal(new[] { "MERIDA", "UMAN" }, repository.getMunicipios("CatEstado").Select(s => s.Municipio));
            // Two Mérida rows yield one city, and the Mérida under CatOtroEstado is not counted.
            Assert.Equal(new[] { "MERIDA" }, repository.getCiudades("CatEstado", "MERIDA").Select(s => s.Ciudad));
            // Umán's CIUDAD is NULL, and getCiudades returns the municipality name in its place.
            Assert.Equal(new[] { "UMAN" }, repository.getCiudades("CatEstado", "UMAN").Select(s => s.Ciudad));
            // Both colonias of Mérida are returned in the order the sequence comparison expects,
            // which is alphabetical here.
            Assert.Equal(new[] { "CENTRO", "GARCIA GINERES" }, repository.getColonias("CatEstado", "MERIDA", "MERIDA").Select(s => s.Colonia));
            // The colonia is passed in the normalised form that the earlier calls return, and
            // narrows the result to one code.
            Assert.Equal(new[] { "97070" }, repository.getCodigosPostales("CatEstado", "MERIDA", "GARCIA GINERES").Select(s => s.CodigoPostal));
        }

        [Fact]
        public void ActivityLogIsReadWholeAndByActivity()
        {
            // Two entries for the same customer and moment that differ only in activity key, '1'
            // and '2'.
            db.Exec("INSERT INTO " + Sae + "BITA01 (CVE_BITA, CVE_CLIE, CVE_ACTIVIDAD, FECHAHORA, CVE_USUARIO, OBSERVACIONES, STATUS, NOM_USUARIO) VALUES " +
                    "(7301, 'CATC1', '1', @f, 3, 'Orden de compra catalogo', 'F', 'ANA'), (7302, 'CATC1', '2', @f, 3, 'Cambio de precio catalogo', 'F', 'ANA')",
                    DatabaseFixture.P("@f", new DateTime(2024, 5, 6, 10, 30, 0)));
            var repository = new SqlBitacoraRepository();

            RegistroBitacora registro = repository.getAll().Single(r => r.CVE_BITA == 7301);
            Assert.Equal(new DateTime(2024, 5, 6, 10, 30, 0), registro.FECHAHORA);
            Assert.Equal("ANA", registro.NOM_USUARIO);
            // OrdenCompra selects the entry with activity '1' and leaves out the one with '2'.
            var ordenes = repository.getByClaveActividad(ActividadesERP.OrdenCompra).ToList();
            Assert.Contains(ordenes, r => r.CVE_BITA == 7301);
            Assert.DoesNotContain(ordenes, r => r.CVE_BITA == 7302);
        }

        [Fact]
        public void WarehousesAreListedAndFound()
        {
            db.Exec("INSERT INTO " + Sae + "ALMACENES01 (CVE_ALM, DESCR, ENCARGADO, LISTA_PREC, STATUS) VALUES (73, 'Almacen catalogo', 'LUIS', 2, 'A')");
            var repository = new SqlALMACENESRepository();

            // getAlmacenes lists the inserted warehouse, and getBy reads its description and price
            // list; an unknown number gives null.
            Assert.Contains(repository.getAlmacenes(), a => a.CVE_ALM == 73);
            ALMACENES almacen = repository.getBy(73);
            Assert.Equal("Almacen catalogo", almacen.DESCR);
            Assert.Equal(2, almacen.LISTA_PREC);
            Assert.Null(repository.getBy(7399));
        }

        [Fact]
        public void SellersAreListedAndFound()
        {
            // The key is stored with four leading spaces. The doubled quote in the SQL literal
            // stores the name O'Hara.
            db.Exec("INSERT INTO " + Sae + "VEND01 (CVE_VEND, STATUS, NOMBRE, COMI) VALUES ('    CATV1', 'A', 'Vendedor O''Hara', 2.5)");
            var repository = new SqlVENDRepository();

            // A lookup with a trailing space still finds the key padded with leading spaces.
            VEND vendedor = repository.getByClave("CATV1 ");
            Assert.Equal("Vendedor O'Hara", vendedor.NOMBRE);
            Assert.Equal(2.5f, vendedor.COMI);
            Assert.Contains(repository.getAll(), v => v.CVE_VEND == "    CATV1");
            // Both an empty key and an unknown key give null.
            Assert.Null(repository.getByClave(""));
            Assert.Null(repository.getByClave("CATV9"));
        }
    }
}
