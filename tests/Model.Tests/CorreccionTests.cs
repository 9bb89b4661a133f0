/*
 * Fills the SAE inventory tables with articles, purchases and kardex movements, runs a correction
 * from Model.Correcciones, and captures what it prints. The asserts look for specific UPDATE lines
 * in that printed script, then read the table again to show the stored value is unchanged.
 * Articulo, Compra and Movimiento insert the rows through the shared fixture, and Salida captures
 * one correction's console output. Each test uses its own COR- article codes and movement numbers
 * so its asserts can pick out its rows.
 */
using System;
using System.IO;
using Model.Correcciones;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// The corrections only read the tables and print the UPDATE script that would correct them.
    /// </summary>
    [Collection("db")]
    public class CorreccionTests
    {
        /// <summary>
        /// Written out literally; since Sae is "SAE70Empre01", it equals DatabaseFixture.Sae +
        /// ".dbo.".
        /// </summary>
        private const string S = "SAE70Empre01.dbo.";
        /// <summary>
        /// Fully qualified names in the form the corrections print in their UPDATE statements.
        /// </summary>
        private const string Inve = DatabaseFixture.Sae + ".dbo.INVE01", Minve = DatabaseFixture.Sae + ".dbo.MINVE01", InveErp = DatabaseFixture.Erp + ".dbo.INVEERP";
        private readonly DatabaseFixture db;

        public CorreccionTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// Swaps Console.Out for a synchronized StringWriter, runs the correction and returns
        /// everything it wrote. The finally restores the original writer even when the correction
        /// throws, so output from later tests is not captured here.
        /// </summary>
        private static string Salida(Action correccion)
        {
            TextWriter original = Console.Out;
            var salida = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(salida));
            try { correccion(); }
            finally { Console.SetOut(original); }
            return salida.ToString();
        }

        private void Articulo(string clave, float ultimoCosto)
        {
            // Every article starts with existence 10 and average cost 10; only the last cost
            // varies.
            db.Exec("INSERT INTO " + S + "INVE01 (CVE_ART, DESCR, EXIST, COSTO_PROM, ULT_COSTO) VALUES (@c, 'Articulo', 10, 10, @u)", DatabaseFixture.P("@c", clave), DatabaseFixture.P("@u", ultimoCosto));
        }

        /// <summary>Purchase line (and its header) made on the given date.</summary>
        private void Compra(string doc, string clave, int numMov, float descuento, float costo, float costoDev, DateTime fecha)
        {
            // The header is type 'c'. The tests give the purchase line's NUM_MOV the same number
            // as its MINVE01 movement.
            db.Exec("INSERT INTO " + S + "COMPC01 (TIP_DOC, CVE_DOC, FECHAELAB) VALUES ('c', @d, @f)", DatabaseFixture.P("@d", doc), DatabaseFixture.P("@f", fecha));
            db.Exec("INSERT INTO " + S + "PAR_COMPC01 (CVE_DOC, NUM_PAR, CVE_ART, NUM_MOV, DESCU, COST, COST_DEV) VALUES (@d, 1, @c, @m, @ds, @co, @cd)",
                DatabaseFixture.P("@d", doc), DatabaseFixture.P("@c", clave), DatabaseFixture.P("@m", numMov), DatabaseFixture.P("@ds", descuento), DatabaseFixture.P("@co", costo), DatabaseFixture.P("@cd", costoDev));
        }

        private void Movimiento(string clave, int numMov, string tipo, int concepto, int almacen, float existencia, float cant, float costo, float promedio, DateTime fecha)
        {
            // The one average @p fills all three COSTO_PROM columns, giving the corrections a
            // stored average to compare with the recomputed one.
            db.Exec("INSERT INTO " + S + "MINVE01 (CVE_ART, ALMACEN, NUM_MOV, CVE_CPTO, TIPO_DOC, EXISTENCIA, CANT, COSTO, COSTO_PROM_INI, COSTO_PROM_FIN, COSTO_PROM_GRAL, FECHAELAB) VALUES (@c, @a, @m, @cp, @t, @e, @q, @co, @p, @p, @p, @f)",
                DatabaseFixture.P("@c", clave), DatabaseFixture.P("@a", almacen), DatabaseFixture.P("@m", numMov), DatabaseFixture.P("@cp", concepto), DatabaseFixture.P("@t", tipo),
                DatabaseFixture.P("@e", existencia), DatabaseFixture.P("@q", cant), DatabaseFixture.P("@co", costo), DatabaseFixture.P("@p", promedio), DatabaseFixture.P("@f", fecha));
        }

        [Fact]
        public void PurchaseKardexScriptRecomputesAverageCost()
        {
            var octubre = new DateTime(2018, 10, 5);
            // COR-K1 had a discounted purchase: 4 units at 40 on top of 6 at an average of 50.
            Articulo("COR-K1", 50);
            // The line has COST 50 but COST_DEV 40 after the 20 discount; the worked averages
            // below use 40. Document numbers are padded with leading spaces.
            Compra("     COR910001", "COR-K1", 910001, 20, 50, 40, octubre);
            Movimiento("COR-K1", 910001, "c", 1, 1, 10, 4, 40, 50, octubre);
            // The second purchase brings 10 more units at 36, taking existence from 10 to 20.
            Movimiento("COR-K1", 910002, "c", 1, 1, 20, 10, 36, 50, octubre.AddDays(1));
            // This F movement, concept 51, takes out 2 units; the script is expected to have no
            // line for it.
            Movimiento("COR-K1", 910003, "F", 51, 1, 18, 2, 36, 50, octubre.AddDays(2));
            // A zero-quantity M movement, concept 58, is expected to receive the carried average
            // 41 in all three columns.
            Movimiento("COR-K1", 910004, "M", 58, 1, 18, 0, 36, 50, octubre.AddDays(3));
            // COR-K2 was bought without discount, so it is not touched.
            Articulo("COR-K2", 30);
            // No discount and equal COST and COST_DEV, so none of this article's movements should
            // appear in the script.
            Compra("     COR910011", "COR-K2", 910011, 0, 30, 30, octubre);
            Movimiento("COR-K2", 910011, "c", 1, 1, 10, 4, 30, 30, octubre);
            Movimiento("COR-K2", 910012, "c", 1, 1, 20, 10, 30, 30, octubre.AddDays(1));

            string script = Salida(() => new CorreccionKardex().corregirKardexCompras());

            // (6 * 50 + 4 * 40) / 10 = 46 carries into the next purchase: (10 * 46 + 10 * 36) / 20 = 41.
            Assert.Contains("UPDATE " + Minve + " SET COSTO_PROM_INI=46,COSTO_PROM_FIN=41,COSTO_PROM_GRAL=46 WHERE NUM_MOV=910002;", script);
            Assert.Contains("UPDATE " + Minve + " SET COSTO_PROM_INI=41,COSTO_PROM_FIN=41,COSTO_PROM_GRAL=41 WHERE NUM_MOV=910004;", script);
            Assert.DoesNotContain("WHERE NUM_MOV=910003;", script);
            // Both inventory tables get the final average 41, while ULT_COSTO keeps the article's
            // 50.
            Assert.Contains("UPDATE " + Inve + " SET COSTO_PROM=41, ULT_COSTO=50 WHERE CVE_ART='COR-K1';", script);
            Assert.Contains("UPDATE " + InveErp + " SET COSTO_PROM=41, ULT_COSTO=50 WHERE CVE_ART='COR-K1';", script);
            Assert.DoesNotContain("COR-K2", script);
            // 910012 is COR-K2's second purchase. The direct read after this shows MINVE01 still
            // holds the 50 it was inserted with.
            Assert.DoesNotContain("NUM_MOV=910012", script);
            // Nothing is written.
            Assert.Equal(50.0, Convert.ToDouble(db.Scalar("SELECT COSTO_PROM_FIN FROM " + S + "MINVE01 WHERE NUM_MOV=910002")));
        }

        [Fact]
        public void TransferKardexScriptFillsZeroCostReceipts()
        {
            // Both articles share one date, so only costs and warehouses tell the cases apart.
            var fecha = new DateTime(2019, 3, 1);
            // COR-T1: the transfer out of warehouse 26 carries no cost, so the transfer line's 12 is used.
            Articulo("COR-T1", 12);
            // The table name is unqualified, so it resolves in the connection's default database.
            // Its CostoPorUnidad of 12 supplies the cost for the receipt.
            db.Exec("INSERT INTO TraspasosPartidas (Producto, Cantidad, CostoPorUnidad) VALUES ('COR-T1', 5, 12)");
            // The transfer out of warehouse 26 carries cost 0; the receipt into warehouse 1 below
            // has cost 0 too.
            Movimiento("COR-T1", 930001, "M", 60, 26, 0, 5, 0, 0, fecha);
            Movimiento("COR-T1", 930002, "R", 10, 1, 5, 5, 0, 0, fecha);
            // This receipt already has cost 15, so it must be left out.
            Movimiento("COR-T1", 930003, "R", 10, 1, 8, 3, 15, 15, fecha);
            // COR-T2: its receipt already has a cost.
            Articulo("COR-T2", 20);
            db.Exec("INSERT INTO TraspasosPartidas (Producto, Cantidad, CostoPorUnidad) VALUES ('COR-T2', 2, 20)");
            Movimiento("COR-T2", 930011, "M", 60, 26, 0, 2, 20, 20, fecha);
            Movimiento("COR-T2", 930012, "R", 10, 1, 2, 2, 20, 20, fecha);

            string script = Salida(() => new CorreccionKardex().corregirKardexTraspasos());

            // The zero-cost receipt gets 12 in COSTO and in all three averages.
            Assert.Contains("UPDATE " + Minve + " SET COSTO=12, COSTO_PROM_INI=12,COSTO_PROM_FIN=12,COSTO_PROM_GRAL=12 WHERE NUM_MOV=930002;", script);
            Assert.DoesNotContain("NUM_MOV=930003", script);
            Assert.Contains("UPDATE " + Inve + " SET COSTO_PROM=12, ULT_COSTO=12 WHERE CVE_ART='COR-T1'", script);
            Assert.DoesNotContain("NUM_MOV=930012", script);
            Assert.DoesNotContain("CVE_ART='COR-T2'", script);
            // The table still holds the inserted 0, so the script is only printed.
            Assert.Equal(0.0, Convert.ToDouble(db.Scalar("SELECT COSTO FROM " + S + "MINVE01 WHERE NUM_MOV=930002")));
        }

        [Fact]
        public void LastCostScriptsTakeTheLatestPurchaseCost()
        {
            // The cases cover: latest discounted purchase, already-matching cost, no discount,
            // never bought, and a discounted purchase in a later year.
            var octubre = new DateTime(2018, 10, 5);
            // COR-U1: discounted purchases, the latest at 8.5 while INVE still says 10.
            Articulo("COR-U1", 10);
            // Two discounted purchases a day apart; the later one's COST_DEV of 8.5 must win over
            // 9.
            Compra("      920001", "COR-U1", 920001, 10, 10, 9, octubre);
            Compra("      920002", "COR-U1", 920002, 15, 10, 8.5f, octubre.AddDays(1));
            // COR-U2: its last cost already matches at two decimals.
            Articulo("COR-U2", 7);
            // 7.004 rounds to 7.00, the INVE value, so corregir skips it; corregirV2 still prints
            // 7.004.
            Compra("      920011", "COR-U2", 920011, 10, 8, 7.004f, octubre);
            // COR-U3: bought without discount; COR-U4: never bought.
            Articulo("COR-U3", 5);
            Compra("      920021", "COR-U3", 920021, 0, 6, 6, octubre);
            Articulo("COR-U4", 4);
            // COR-U5: a discounted purchase in a later year, before September.
            Articulo("COR-U5", 6);
            Compra("      920031", "COR-U5", 920031, 10, 6, 5, new DateTime(2019, 3, 1));
            // {0} is the article code and {1} the cost. Each expected fix is one pair of
            // statements, INVE01 then INVEERP, on a single line.
            string linea = "UPDATE " + Inve + " SET ULT_COSTO={1} WHERE CVE_ART='{0}';UPDATE " + InveErp + " SET ULT_COSTO={1} WHERE CVE_ART='{0}';";

            string script = Salida(() => new CorreccionUltimoCosto().corregir());
            Assert.Contains(string.Format(linea, "COR-U1", 8.5), script);
            Assert.Contains(string.Format(linea, "COR-U5", 5), script);
            Assert.DoesNotContain("'COR-U2'", script);
            Assert.DoesNotContain("'COR-U3'", script);
            // No article here should produce the review message.
            Assert.DoesNotContain("Revisar Producto. COR-", script);

            // V2 checks every article and prints the last cost whether or not it differs.
            script = Salida(() => new CorreccionUltimoCosto().corregirV2());
            // V2 also prints COR-U2 and COR-U3, which corregir skipped; COR-U4 has no purchase, so
            // it is still absent.
            Assert.Contains(string.Format(linea, "COR-U1", 8.5), script);
            Assert.Contains(string.Format(linea, "COR-U2", 7.004), script);
            Assert.Contains(string.Format(linea, "COR-U3", 6), script);
            Assert.DoesNotContain("'COR-U4'", script);
            // INVE01 keeps the 10 it was inserted with.
            Assert.Equal(10.0, Convert.ToDouble(db.Scalar("SELECT ULT_COSTO FROM " + S + "INVE01 WHERE CVE_ART='COR-U1'")));
        }
    }
}
