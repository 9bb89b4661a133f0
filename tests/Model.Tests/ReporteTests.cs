using System;
using System.Collections.Generic;
using System.Linq;
using Model.Concrete;
using Model.Entities;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class ReporteTests
    {
        private readonly DatabaseFixture db;
        private const string Sae = DatabaseFixture.Sae + ".dbo.";
        private static readonly DateTime Dia = new DateTime(2001, 3, 10);

        public ReporteTests(DatabaseFixture db)
        {
            this.db = db;
            Catalogo();
        }

        /// <summary>
        /// Four articles in three departments of two areas: REP-A and REP-B in line 94, REP-C in 95
        /// (area RPA), REP-D in 96 (area RPB). Inserted once for the class.
        /// </summary>
        private void Catalogo()
        {
            if (Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM departamentos WHERE num_depto = '94'")) > 0) return;
            // articulo, linea, exist, ult_costo, costo_prom, precio publico, esquema
            var articulos = new[]
            {
                new object[] { "REP-A", "L94", 12, 10, 9, 20, 1, "P", "Arroz" },
                new object[] { "REP-B", "L94", 7, 5, 4, 8, 1, "P", "Frijol" },
                new object[] { "REP-C", "L95", 4, 7, 6, 12, 2, "P", "Jabon" },
                new object[] { "REP-D", "L96", 2, 3, 3, 5, 2, "S", "Foco" },
            };
            foreach (object[] a in articulos)
            {
                var p = new[] { DatabaseFixture.P("@k", a[0]), DatabaseFixture.P("@l", a[1]), DatabaseFixture.P("@e", a[2]), DatabaseFixture.P("@u", a[3]),
                                DatabaseFixture.P("@c", a[4]), DatabaseFixture.P("@p", a[5]), DatabaseFixture.P("@q", a[6]), DatabaseFixture.P("@t", a[7]), DatabaseFixture.P("@d", a[8]) };
                db.Exec("INSERT INTO " + Sae + "INVE01 (CVE_ART, DESCR, LIN_PROD, EXIST, ULT_COSTO, COSTO_PROM, CVE_ESQIMPU, TIPO_ELE, STATUS) VALUES (@k, @d, @l, @e, @u, @c, @q, @t, 'A')", p);
                db.Exec("INSERT INTO INVEERP (CVE_ART, DESCR, LIN_PROD, EXIST, ULT_COSTO, COSTO_PROM, CVE_ESQIMPU, TIPO_ELE, CVE_PROV, CVE_PROVCAT) VALUES (@k, @d, @l, @e, @u, @c, @q, @t, 'P1', 'C1')", p);
                db.Exec("INSERT INTO " + Sae + "PRECIO_X_PROD01 (CVE_ART, CVE_PRECIO, PRECIO) VALUES (@k, 1, @p)", p);
            }
            db.Exec("UPDATE INVEERP SET CVE_PROV = 'P2', CVE_PROVCAT = 'C2' WHERE CVE_ART = 'REP-C'");
            db.Exec("INSERT INTO " + Sae + "PRVPROD01 (CVE_ART, CVE_PROV) VALUES ('REP-A', 'P1'), ('REP-A', 'C1'), ('REP-C', 'P2'), ('REP-C', 'C2')");
            if (Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM " + Sae + "IMPU01 WHERE CVE_ESQIMPU IN (1, 2)")) == 0)
                db.Exec("INSERT INTO " + Sae + "IMPU01 (CVE_ESQIMPU, DESCRIPESQ, IMPUESTO1, IMPUESTO4) VALUES (1, 'Exento', 0, 0), (2, 'IVA', 0, 16)");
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
            db.Exec("INSERT INTO " + Sae + "MINVE01 (CVE_ART, ALMACEN, NUM_MOV, CVE_CPTO, FECHA_DOCU, FECHAELAB, CLAVE_CLPV, CANT, COSTO, PRECIO, EXISTENCIA) " +
                    "VALUES (@k, @a, (SELECT COUNT(*) + 1 FROM " + Sae + "MINVE01), @c, @f, @f, @clpv, @n, @cost, @p, 0)",
                    DatabaseFixture.P("@k", clave), DatabaseFixture.P("@a", almacen), DatabaseFixture.P("@c", concepto), DatabaseFixture.P("@f", fecha),
                    DatabaseFixture.P("@clpv", clpv), DatabaseFixture.P("@n", cant), DatabaseFixture.P("@cost", costo), DatabaseFixture.P("@p", precio));
        }

        private static ConfiguracionRVU ConfigRvu()
        {
            // Concepts from datos_empresa (51, 52, 53, 54); the customer keys are the report's own.
            ConfiguracionRVU config = new SqlConfiguracionRepository().getConfiguracion().ConfiguracionRvu;
            config.CostoVtaClpv = "MOSTR";
            config.CostoMdClpv = "996";
            config.CostoCiClpv = "997";
            config.CostoFaltClpv = "998";
            return config;
        }

        [Fact]
        public void Placeholder()
        {
        }
    }
}
