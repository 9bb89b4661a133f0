/*
 * Integration tests for the inventory and sales reports, run against a seeded database. The
 * constructor loads one shared catalog once: four articles in three departments and two areas,
 * with prices, tax schemes, suppliers and a March 2001 kardex. Each test then reads one report
 * repository or processor and checks per-article, per-department, area and grand totals against
 * sums traced from that seed. Tests that need extra rows (warehouse stock, history, purchases,
 * point-of-sale tickets) insert them with REP-prefixed keys. Tests that clean up delete those keys
 * in a finally block, so the shared catalog stays the same for the other tests.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Model.Concrete;
using Model.Entities;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Joins the "db" xUnit collection, so these tests share the DatabaseFixture and do not run in
    /// parallel with other classes in that collection that write to the same tables.
    /// </summary>
    [Collection("db")]
    public class ReporteTests
    {
        private readonly DatabaseFixture db;
        /// <summary>
        /// Three-part prefix for the tables in the Sae database; INVEERP, INVEERP_VENTAS and
        /// departamentos are left unprefixed, so they resolve in the connection's current database.
        /// </summary>
        private const string Sae = DatabaseFixture.Sae + ".dbo.";
        // The kardex period, March 2001 (no other test class writes movements then).
        private static readonly DateTime Dia = new DateTime(2001, 3, 10), Desde = new DateTime(2001, 3, 1), Hasta = new DateTime(2001, 3, 31);
        /// <summary>
        /// Static because xUnit builds a new instance for every test; the flag keeps Catalogo from
        /// inserting the same keys again in a later constructor.
        /// </summary>
        private static bool cargado;

        public ReporteTests(DatabaseFixture db)
        {
            this.db = db;
            // Every test relies on the catalog, so it is seeded before any test body runs.
            Catalogo();
        }

        /// <summary>
        /// Four articles in three departments of two areas: REP-A and REP-B in line 94, REP-C in 95
        /// (area RPA), REP-D in 96 (area RPB). Inserted once for the class.
        /// </summary>
        private void Catalogo()
        {
            // The flag is set before the inserts, so a failed insert is not retried by the next
            // test's constructor.
            if (cargado) return;
            cargado = true;
            // clave, linea, exist, ult_costo, costo_prom, precio publico, esquema, tipo, descripcion
            var articulos = new[]
            {
                new object[] { "REP-A", "L94", 12, 10, 9, 20, 9401, "P", "Arroz" },
                new object[] { "REP-B", "L94", 7, 5, 4, 8, 9401, "P", "Frijol" },
                new object[] { "REP-C", "L95", 4, 7, 6, 12, 9402, "P", "Jabon" },
                new object[] { "REP-D", "L96", 2, 3, 3, 5, 9402, "S", "Foco" },
            };
            foreach (object[] a in articulos)
            {
                // Builds a fresh parameter array on each call, because one SqlParameter cannot be
                // added to two commands and each article is written by three inserts.
                Func<SqlParameter[]> p = () => new[] { DatabaseFixture.P("@k", a[0]), DatabaseFixture.P("@l", a[1]), DatabaseFixture.P("@e", a[2]), DatabaseFixture.P("@u", a[3]),
                                DatabaseFixture.P("@c", a[4]), DatabaseFixture.P("@p", a[5]), DatabaseFixture.P("@q", a[6]), DatabaseFixture.P("@t", a[7]), DatabaseFixture.P("@d", a[8]) };
                db.Exec("INSERT INTO " + Sae + "INVE01 (CVE_ART, DESCR, LIN_PROD, EXIST, ULT_COSTO, COSTO_PROM, CVE_ESQIMPU, TIPO_ELE, STATUS) VALUES (@k, @d, @l, @e, @u, @c, @q, @t, 'A')", p());
                // Every article starts with supplier P1 and category C1 in INVEERP; REP-C is moved
                // to P2/C2 right after the loop.
                db.Exec("INSERT INTO INVEERP (CVE_ART, DESCR, LIN_PROD, EXIST, ULT_COSTO, COSTO_PROM, CVE_ESQIMPU, TIPO_ELE, CVE_PROV, CVE_PROVCAT) VALUES (@k, @d, @l, @e, @u, @c, @q, @t, 'P1', 'C1')", p());
                db.Exec("INSERT INTO " + Sae + "PRECIO_X_PROD01 (CVE_ART, CVE_PRECIO, PRECIO) VALUES (@k, 1, @p)", p());
            }
            db.Exec("UPDATE INVEERP SET CVE_PROV = 'P2', CVE_PROVCAT = 'C2' WHERE CVE_ART = 'REP-C'");
            // Only REP-A and REP-C get supplier links here; REP-B and REP-D have none.
            db.Exec("INSERT INTO " + Sae + "PRVPROD01 (CVE_ART, CVE_PROV) VALUES ('REP-A', 'P1'), ('REP-A', 'C1'), ('REP-C', 'P2'), ('REP-C', 'C2')");
            // Scheme 9401 has both taxes at 0; 9402, used by REP-C and REP-D, has IMPUESTO4 at 16.
            db.Exec("INSERT INTO " + Sae + "IMPU01 (CVE_ESQIMPU, DESCRIPESQ, IMPUESTO1, IMPUESTO4) VALUES (9401, 'Exento', 0, 0), (9402, 'IVA', 0, 16)");
            // Department 97 has no article in its line, so the reports are expected to leave it
            // out.
            db.Exec("INSERT INTO departamentos (num_reg, num_depto, desc_depto, area_depto) VALUES (1, '94', 'Abarrotes', 'RPA'), (2, '95', 'Limpieza', 'RPA'), (3, '96', 'Ferreteria', 'RPB'), (4, '97', 'Reservado', 'R')");

            // The kardex of March 2001: sales (51, 56) less returns (4) to MOSTR, shrinkage (52/996),
            // internal use (53/997), shortage (54/998), and one sale in April, outside the period.
            Movimiento("REP-A", 51, "MOSTR", 3, 10, 20, Dia);
            Movimiento("REP-A", 56, "MOSTR", 1, 10, 20, Dia);
            Movimiento("REP-A", 4, "MOSTR", 1, 10, 20, Dia);
            Movimiento("REP-B", 51, "MOSTR", 2, 5, 8, Dia);
            Movimiento("REP-B", 52, "996", 4, 5, 0, Dia);
            Movimiento("REP-C", 53, "997", 2, 7, 0, Dia);
            Movimiento("REP-A", 54, "998", 1, 10, 0, Dia);
            Movimiento("REP-D", 51, "MOSTR", 1, 3, 5, Dia);
            Movimiento("REP-B", 51, "MOSTR", 10, 5, 8, new DateTime(2001, 4, 2));
        }

        private void Movimiento(string clave, int concepto, string clpv, float cant, float costo, float precio, DateTime fecha, int almacen = 1)
        {
            // NUM_MOV is one more than the current row count; EXISTENCIA is written as 0, so stock
            // in the reports comes from the catalog's EXIST. Both date columns get the same value.
            db.Exec("INSERT INTO " + Sae + "MINVE01 (CVE_ART, ALMACEN, NUM_MOV, CVE_CPTO, FECHA_DOCU, FECHAELAB, CLAVE_CLPV, CANT, COSTO, PRECIO, EXISTENCIA) " +
                    "VALUES (@k, @a, (SELECT COUNT(*) + 1 FROM " + Sae + "MINVE01), @c, @f, @f, @clpv, @n, @cost, @p, 0)",
                    DatabaseFixture.P("@k", clave), DatabaseFixture.P("@a", almacen), DatabaseFixture.P("@c", concepto), DatabaseFixture.P("@f", fecha),
                    DatabaseFixture.P("@clpv", clpv), DatabaseFixture.P("@n", cant), DatabaseFixture.P("@cost", costo), DatabaseFixture.P("@p", precio));
        }

        private static ConfiguracionRVU ConfigRvu()
        {
            // Concepts from datos_empresa (51, 52, 53, 54); the customer keys are the report's own.
            ConfiguracionRVU config = new SqlConfiguracionRepository().getConfiguracion().ConfiguracionRvu;
            // These customer keys match the CLAVE_CLPV values used in Catalogo. That lets each
            // cost bucket pick its rows: MOSTR for sales, 996 for shrinkage, 997 for internal use
            // and 998 for shortage.
            config.CostoVtaClpv = "MOSTR";
            config.CostoMdClpv = "996";
            config.CostoCiClpv = "997";
            config.CostoFaltClpv = "998";
            return config;
        }

        [Fact]
        public void KardexReportNetsMovementsPerArticleAndTotals()
        {
            // An empty FiltroRvu reads every article; the April sale of REP-B falls outside
            // Desde..Hasta and is not counted.
            List<Minve> filas = new SqlMinveRepository().getBy(ConfigRvu(), Desde, Hasta, new FiltroRvu()).ToList();

            // The last row, keyed "????", is the total of the article rows.
            Assert.Equal(new[] { "REP-A", "REP-B", "REP-C", "REP-D", "????" }, filas.Select(m => m.Clave));
            Minve a = filas[0], b = filas[1], c = filas[2], total = filas[4];
            // REP-A: 3 + 1 sold, 1 returned, at cost 10 and price 20; one unit short.
            Assert.Equal(new[] { 3f, 30, 60, 10, 12 }, new[] { a.Cant, a.Cto_vta, a.Vta_neta, a.Cto_falt, a.Existencia });
            Assert.Equal(new[] { "P1", "C1", "94" }, new[] { a.Proveedor, a.Familia, a.Linea });
            // REP-B: 2 sold at cost 5 and price 8 give 10 and 16; the 4 units on 996 at cost 5
            // give shrinkage 20.
            Assert.Equal(new[] { 2f, 10, 16, 20, 7 }, new[] { b.Cant, b.Cto_vta, b.Vta_neta, b.Cto_md, b.Existencia });
            // REP-C has only the internal-use movement, 2 x 7 = 14, and no sale.
            Assert.Equal(new[] { 0f, 14, 4 }, new[] { c.Cant, c.Cto_ci, c.Existencia });
            Assert.Equal(new[] { "P2", "C2", "95" }, new[] { c.Proveedor, c.Familia, c.Linea });
            // Totals are column sums: Cant 3+2+0+1 = 6, Cto_vta 30+10+0+3 = 43, Vta_neta 60+16+0+5
            // = 81, Existencia 12+7+4+2 = 25.
            Assert.Equal(new[] { 6f, 43, 81, 20, 14, 10, 25 },
                         new[] { total.Cant, total.Cto_vta, total.Vta_neta, total.Cto_md, total.Cto_ci, total.Cto_falt, total.Existencia });

            // Filters by the ERP product's line and supplier.
            var porLinea = new SqlMinveRepository().getBy(ConfigRvu(), Desde, Hasta, new FiltroRvu { UsaLineaProducto = true, LineaProducto = "L94" });
            // Even a filtered list ends with its own "????" total row.
            Assert.Equal(new[] { "REP-A", "REP-B", "????" }, porLinea.Select(m => m.Clave));
            var porProveedor = new SqlMinveRepository().getBy(ConfigRvu(), Desde, Hasta, new FiltroRvu { UsaProveedor = true, Proveedor = "P2" });
            // P2 matches REP-C only because the update after the insert loop moved REP-C's INVEERP
            // supplier to P2.
            Assert.Equal(new[] { "REP-C", "????" }, porProveedor.Select(m => m.Clave));
        }

        [Fact]
        public void ConsolidatedSummaryReadsTheProductSalesTotals()
        {
            // REP-S exists only in the sales-totals table; no catalog article is needed for the
            // summary.
            db.Exec("INSERT INTO INVEERP_VENTAS (CVE_ART, VentaAnual, VentaMesAnterior, VentaAlDiaDeHoy) VALUES ('REP-S', 1200, 100, 40)");
            SummaryMinveReport summary = new SqlMinveErpConsolidadoRepository().getSummary("REP-S");
            Assert.Equal(new[] { 1200f, 100, 40 }, new[] { summary.VentaAnual, summary.VentaMesAnterior, summary.VentaAlDiaDeHoy });
            // A key with no row gives null rather than a summary of zeros.
            Assert.Null(new SqlMinveErpConsolidadoRepository().getSummary("REP-NONE"));
        }

        [Fact]
        public void MultiWarehouseReportSumsTheWarehousesAndFilters()
        {
            // Stock for REP-A in warehouses 01 and 03 (5 + 3), REP-B in 02 and REP-D in 04; REP-C
            // gets no warehouse row.
            db.Exec("INSERT INTO INVEERP01 (CVE_ART, EXIST) VALUES ('REP-A', 5)");
            db.Exec("INSERT INTO INVEERP03 (CVE_ART, EXIST) VALUES ('REP-A', 3)");
            db.Exec("INSERT INTO INVEERP02 (CVE_ART, EXIST) VALUES ('REP-B', 4)");
            db.Exec("INSERT INTO INVEERP04 (CVE_ART, EXIST) VALUES ('REP-D', 1)");
            try
            {
                // The prefix filter drops other articles in the shared tables; the order by key
                // makes the positional asserts stable.
                var filas = new SqlReporteMultialmacenVentasRepository().getAll().Where(r => r.CVE_ART.StartsWith("REP-")).OrderBy(r => r.CVE_ART).ToList();
                Assert.Equal(new[] { "REP-A", "REP-B", "REP-C", "REP-D" }, filas.Select(r => r.CVE_ART));
                // EXIST is the sum of the four warehouse columns; REP-C, absent from all four,
                // shows 0.
                Assert.Equal(new[] { 8f, 4, 0, 1 }, filas.Select(r => r.EXIST));
                Assert.Equal(new[] { 5f, 0, 3, 0 }, new[] { filas[0].EXIST01, filas[0].EXIST02, filas[0].EXIST03, filas[0].EXIST04 });
                Assert.Equal("L95", filas[2].LIN_PROD);

                var registros = filas.Cast<RegistroReporteMultialmacen>().ToList();
                var filtro = new AplicarFiltroInve();
                // Type selections add up; description and stock matches are appended.
                Assert.Equal(new[] { "REP-A", "REP-B", "REP-C", "REP-D" }, filtro.apply(registros, new FiltroInve { IsSelectedProducto = true, IsSelectedServicio = true }).Select(r => r.CVE_ART));
                // REP-D comes from the service type, REP-B from "Fri" in Frijol, and REP-A from
                // the total stock of 8. The expected order is the order in which these matches are
                // appended.
                Assert.Equal(new[] { "REP-D", "REP-B", "REP-A" }, filtro.apply(registros, new FiltroInve { IsSelectedServicio = true, Descripcion = "Fri", Exist = 8 }).Select(r => r.CVE_ART));
                // Each group narrows the list; a group matching nothing leaves it as it was.
                var raices = new List<RootItemSelectable>
                {
                    new RootItemSelectable { Description = "Lineas", Items = { new ItemSelectable { Description = "L94" }, new ItemSelectable { Description = "L95" } } },
                    new RootItemSelectable { Description = "Categorias", Items = { new ItemSelectable { Description = "C9" } } },
                    new RootItemSelectable { Description = "Proveedores", Items = { new ItemSelectable { Description = "P2" } } },
                };
                // Lines L94 and L95 keep A, B and C. C9 is not a category of any row, so that
                // group changes nothing. P2 then leaves only REP-C.
                Assert.Equal(new[] { "REP-C" }, filtro.apply(registros, raices).Select(r => r.CVE_ART));
            }
            finally
            {
                // The warehouse tables are outside the class-wide catalog, so their rows are
                // removed even when an assert fails.
                foreach (string tabla in new[] { "INVEERP01", "INVEERP02", "INVEERP03", "INVEERP04" })
                    db.Exec("DELETE FROM " + tabla + " WHERE CVE_ART LIKE 'REP-%'");
            }
        }

        [Fact]
        public void StockAndCostReportTotalsDepartmentsAreasAndAll()
        {
            List<ExistenciasYCostos> filas = new SqlExistenciasYCostosRepository().getDeptos().ToList();

            ExistenciasYCostos d94 = filas.Single(f => f.Departamento == "94"), d95 = filas.Single(f => f.Departamento == "95");
            ExistenciasYCostos rpa = filas.Single(f => f.Departamento == "RPA"), rpb = filas.Single(f => f.Departamento == "RPB");
            // 94: REP-A 12 x (10, 9, 20) + REP-B 7 x (5, 4, 8).
            Assert.Equal(new[] { 19f, 155, 136, 296 }, new[] { d94.Exist, d94.ImporteUltimoCosto, d94.ImporteCostoPromedio, d94.ImportePrecio1 });
            // REP-C alone: 4 x 7 = 28, 4 x 6 = 24, 4 x 12 = 48.
            Assert.Equal(new[] { 4f, 28, 24, 48 }, new[] { d95.Exist, d95.ImporteUltimoCosto, d95.ImporteCostoPromedio, d95.ImportePrecio1 });
            // Area RPA is 94 plus 95, for example 155 + 28 = 183; RPB holds only REP-D, 2 x (3, 3,
            // 5).
            Assert.Equal(new[] { 23f, 183, 160, 344 }, new[] { rpa.Exist, rpa.ImporteUltimoCosto, rpa.ImporteCostoPromedio, rpa.ImportePrecio1 });
            Assert.Equal(new[] { 2f, 6, 6, 10 }, new[] { rpb.Exist, rpb.ImporteUltimoCosto, rpb.ImporteCostoPromedio, rpb.ImportePrecio1 });
            Assert.Equal(new[] { "Abarrotes", "Total RPA" }, new[] { d94.Descripcion, rpa.Descripcion });
            Assert.DoesNotContain(filas, f => f.Departamento == "97");
            // Order: departments of an area, the area total, ... and the grand total of the areas last.
            Assert.Equal(filas.IndexOf(d95) + 1, filas.IndexOf(rpa));
            ExistenciasYCostos tg = filas.Last();
            Assert.Equal("TG", tg.Departamento);
            var areas = filas.Where(f => f.Descripcion.StartsWith("Total ") && f != tg).ToList();
            // The grand total is compared with the sum of the area rows to two decimal places,
            // since the amounts are floats.
            Assert.Equal(areas.Sum(f => f.ImporteUltimoCosto), tg.ImporteUltimoCosto, 2);

            // The article rows carry the public price and the taxes of their scheme.
            ExistenciasYCostos c = new SqlExistenciasYCostosRepository().getByDepto("95").Single(f => f.Clave == "REP-C");
            // REP-C uses scheme 9402, whose IMPUESTO4 of 16 and IMPUESTO1 of 0 show up as Iva 16
            // and Ieps 0.
            Assert.Equal(new[] { 12f, 16, 0 }, new[] { c.Precio1, c.Iva, c.Ieps });
        }

        [Fact]
        public void PurchasesByDepartmentTotalPurchasesDiscountsAndReturns()
        {
            // The documents carry a time of day, and the query passes dia.Date as both ends. The
            // purchases are still expected to be found.
            DateTime dia = new DateTime(2001, 5, 8, 11, 0, 0);
            db.Exec("INSERT INTO " + Sae + "COMPC01 (CVE_DOC, STATUS, FECHAELAB) VALUES ('REPC1', 'O', @f), ('REPC2', 'C', @f)", DatabaseFixture.P("@f", dia));
            db.Exec("INSERT INTO " + Sae + "PAR_COMPC01 (CVE_DOC, NUM_PAR, CVE_ART, TOT_PARTIDA, DESCU) VALUES " +
                    "('REPC1', 1, 'REP-A', 100, 10), ('REPC1', 2, 'REP-C', 50, 5), ('REPC1', 3, 'REP-D', 30, 0), ('REPC2', 1, 'REP-A', 999, 9)");
            db.Exec("INSERT INTO " + Sae + "COMPD01 (CVE_DOC, STATUS, FECHAELAB) VALUES ('REPD1', 'O', @f)", DatabaseFixture.P("@f", dia));
            // The return of REP-B is counted in department 94 as a return, not a negative
            // purchase.
            db.Exec("INSERT INTO " + Sae + "PAR_COMPD01 (CVE_DOC, NUM_PAR, CVE_ART, TOT_PARTIDA) VALUES ('REPD1', 1, 'REP-B', 20)");

            List<ComprasPorDepartamento> filas = new SqlComprasPorDepartamentoRepository().getCompras(dia.Date, dia.Date).ToList();

            Func<string, float[]> cifras = d => { var f = filas.Single(x => x.Departamento == d); return new[] { f.Importe, f.Descuento, f.Devolucion }; };
            // The cancelled purchase REPC2 is left out; REP-D is a service (TIPO_ELE 'S'), not a product line.
            Assert.Equal(new[] { 100f, 10, 20 }, cifras("94"));
            Assert.Equal(new[] { 50f, 5, 0 }, cifras("95"));
            // Department 96 still appears with zeros; its only line, REP-D's 30, is not counted.
            Assert.Equal(new[] { 0f, 0, 0 }, cifras("96"));
            Assert.Equal(new[] { 150f, 15, 20 }, cifras("RPA"));
            // TG equals RPA here because area RPB contributes only zeros.
            Assert.Equal(new[] { 150f, 15, 20 }, cifras("TG"));
            Assert.Equal("Total RPA", filas.Single(x => x.Departamento == "RPA").Descripcion);
        }

        [Fact]
        public void PointOfSaleAgainstSaeReadsOneDay()
        {
            string pos = DatabaseFixture.Pos + ".dbo.PosVsSAE";
            // Two tickets fall inside June 4; the others sit at 00:00 on June 5 and 23:59 on June
            // 3, just outside that day.
            db.Exec("INSERT INTO " + pos + " (ID, TicketID, TicketDate, ProductID, ProductName, Price, Unit, Exis, ULT_COSTO) VALUES " +
                    "('REP1', 'T1', '2001-06-04 09:15:00', 11, 'Arroz', 20, 3, 10, 9), ('REP2', 'T2', '2001-06-04 23:30:00', 12, 'Frijol', 8, 5, 4, 4), " +
                    "('REP3', 'T3', '2001-06-05 00:00:00', 11, 'Arroz', 20, 1, 9, 9), ('REP4', 'T0', '2001-06-03 23:59:00', 11, 'Arroz', 20, 1, 9, 9)");

            // The time 15:00 is ignored: both 09:15 and 23:30 of the same day are returned.
            List<PosVsSae> filas = new SqlPosVsSaeRepository().getBy(new DateTime(2001, 6, 4, 15, 0, 0)).OrderBy(r => r.ID).ToList();

            Assert.Equal(new[] { "REP1", "REP2" }, filas.Select(r => r.ID));
            Assert.Equal(new[] { 10f, 4 }, filas.Select(r => r.Exist));
            // Diferencia is Exis less the units sold: 10 - 3 = 7 and 4 - 5 = -1.
            Assert.Equal(new[] { 7f, -1 }, filas.Select(r => r.Diferencia));
            Assert.Equal(new[] { 11, 12 }, filas.Select(r => r.ProductID));
            Assert.Equal(new DateTime(2001, 6, 4, 23, 30, 0), filas[1].TicketDate);
        }

        [Fact]
        public void RvuByBranchNetsEachCostBucketPerArticle()
        {
            ConfiguracionRVU config = ConfigRvu();
            List<RegistroRVU> registros = new SqlRvuRepository().getBy(config, Desde, Hasta, new FiltroRvu()).Where(r => r.Codigo.StartsWith("REP-")).ToList();
            // The eight March movements of the catalog are returned one record each; the April
            // sale is excluded.
            Assert.Equal(8, registros.Count);
            Assert.Equal(new[] { "P1", "C1", "Arroz", "L94" }, new[] { registros[0].Proveedor, registros[0].Familia, registros[0].Descripcion, registros[0].Linea });

            // Registros must be set before procesar is called, which works only on the records it
            // is given.
            var procesar = new ProcesarRvuSucursal(config) { Registros = registros };
            List<RegistroRVUConsolidado_Sucursal> filas = procesar.procesar();

            // One row per article in key order, then a total row whose Codigo is null.
            Assert.Equal(new[] { "REP-A", "REP-B", "REP-C", "REP-D", null }, filas.Select(f => f.Codigo));
            Func<RegistroRVUConsolidado_Sucursal, float[]> cifras = f => new[] { f.SUC_Cant, f.SUC_Cto_Vta, f.SUC_Vta_Neta, f.SUC_Cto_Md, f.SUC_Cto_Ci, f.SUC_Cto_Falt };
            // REP-A nets to the kardex figures: 3 + 1 - 1 units, so 30 and 60, and the shortage of
            // 10.
            Assert.Equal(new[] { 3f, 30, 60, 0, 0, 10 }, cifras(filas[0]));
            Assert.Equal(new[] { 2f, 10, 16, 20, 0, 0 }, cifras(filas[1]));
            Assert.Equal(new[] { 0f, 0, 0, 0, 14, 0 }, cifras(filas[2]));
            Assert.Equal(new[] { 1f, 3, 5, 0, 0, 0 }, cifras(filas[3]));
            // The branch totals match the kardex report's total row.
            Assert.Equal(new[] { 6f, 43, 81, 20, 14, 10 }, cifras(filas[4]));
        }

        [Fact]
        public void RvuFiltersBySupplierCategoryLineAndWarehouse()
        {
            ConfiguracionRVU config = ConfigRvu();
            Func<FiltroRvu, string[]> claves = f => new SqlRvuRepository().getBy(config, Desde, Hasta, f).Select(r => r.Codigo).Where(c => c.StartsWith("REP-")).Distinct().ToArray();

            // REP-B and REP-D also carry P1 in INVEERP but have no PRVPROD01 row, and only REP-A
            // is expected.
            Assert.Equal(new[] { "REP-A" }, claves(new FiltroRvu { UsaProveedor = true, Proveedor = "P1" }));
            Assert.Equal(new[] { "REP-C" }, claves(new FiltroRvu { UsaCategoriaProveedor = true, CategoriaProveedor = "C2" }));
            Assert.Equal(new[] { "REP-A", "REP-B" }, claves(new FiltroRvu { UsaLineaProducto = true, LineaProducto = "L94" }));

            // With a warehouse the movements come from the main office's kardex history.
            string historial = DatabaseFixture.LinkedErp + ".dbo.HistorialMinve";
            // Two history movements in different warehouses, 16 and 23; only warehouse 16 is asked
            // for.
            db.Exec("INSERT INTO " + historial + " (CVE_ART, ALMACEN, NUM_MOV, CVE_CPTO, CLAVE_CLPV, CANT, COSTO, PRECIO, FECHAELAB) VALUES " +
                    "('REP-B', 16, 1, 51, 'MOSTR', 2, 5, 8, @f), ('REP-C', 23, 2, 51, 'MOSTR', 1, 7, 12, @f)", DatabaseFixture.P("@f", Dia));
            try
            {
                List<RegistroRVU> almacen = new SqlRvuRepository().getBy(config, Desde, Hasta, new FiltroRvu { UsaAlmacen = true, NumeroAlmacen = 16 }).ToList();
                Assert.Equal(new[] { "REP-B" }, almacen.Select(r => r.Codigo).Where(c => c.StartsWith("REP-")));
                // The description is filled in from the catalog, since the history insert has
                // none.
                Assert.Equal("Frijol", almacen.Single(r => r.Codigo == "REP-B").Descripcion);
            }
            finally
            {
                // The history rows live on the linked server, so they are removed even if an
                // assert fails.
                db.Exec("DELETE FROM " + historial + " WHERE CVE_ART LIKE 'REP-%'");
            }
        }

        [Fact]
        public void RvuByDepartmentGroupsTheKardexByLine()
        {
            List<RvuDepartamento> deptos = new SqlRvuDepartamentoRepository().getDepartamentos(ConfigRvu(), Desde, Hasta).ToList();

            // Department 97 has no articles and gives no row.
            Assert.DoesNotContain(deptos, d => d.NumeroDepartamento == "97");
            Minve d94 = deptos.Single(d => d.NumeroDepartamento == "94").Minve;
            Minve d95 = deptos.Single(d => d.NumeroDepartamento == "95").Minve;
            Minve d96 = deptos.Single(d => d.NumeroDepartamento == "96").Minve;
            // For a department row, Clave holds the department number and Descripcion its name.
            Assert.Equal(new[] { "94", "Abarrotes" }, new[] { d94.Clave, d94.Descripcion });
            // 94 holds REP-A and REP-B: sales 30 + 10 + 10 less the return 10; stock of both, which sold.
            Assert.Equal(new[] { 5f, 40, 76, 20, 0, 10, 19 }, new[] { d94.Cant, d94.Cto_vta, d94.Vta_neta, d94.Cto_md, d94.Cto_ci, d94.Cto_falt, d94.Existencia });
            // Department 95 has only REP-C's internal use of 14. Its stock is 0 because REP-C made
            // no sale, even though it holds 4.
            Assert.Equal(new[] { 0f, 0, 0, 14, 0 }, new[] { d95.Cant, d95.Cto_vta, d95.Cto_md, d95.Cto_ci, d95.Existencia });
            // REP-D alone: 1 unit at cost 3 and price 5, stock 2.
            Assert.Equal(new[] { 1f, 3, 5, 2 }, new[] { d96.Cant, d96.Cto_vta, d96.Vta_neta, d96.Existencia });
        }
    }
}
