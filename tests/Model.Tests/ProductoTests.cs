using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Model.Concrete;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class ProductoTests
    {
        private readonly DatabaseFixture db;
        private static readonly string LinkedErp = DatabaseFixture.LinkedErp + ".dbo.";
        private static readonly string Sae = DatabaseFixture.Sae + ".dbo.";

        public ProductoTests(DatabaseFixture db)
        {
            this.db = db;
            // The single counter row of product and price-change folios.
            if (Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM FolioProducto")) == 0)
                db.Exec("INSERT INTO FolioProducto (Id, IdCambioPrecio) VALUES (100, 500)");
        }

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

        private static List<ALMACENES> Almacenes(params int[] claves)
        {
            return claves.Select(c => new ALMACENES { CVE_ALM = c }).ToList();
        }

        private int Count(string table, string column, string clave)
        {
            return Convert.ToInt32(db.Scalar(string.Format("SELECT COUNT(*) FROM {0} WHERE {1} = @k", table, column), DatabaseFixture.P("@k", clave)));
        }

        [Fact]
        public void NewProductsAreRegisteredInEveryWarehouse()
        {
            int folio = Convert.ToInt32(db.Scalar("SELECT Id FROM FolioProducto")) + 1;
            var usuario = new Usuario { Name = "prod" };
            ProductoServices service = ProductoServices.getInstance();

            Assert.True(service.save(usuario, new List<Producto> { NewProducto("PRDA1", 10), NewProducto("PRDA2", 20) }, Almacenes(16, 23)), service.LOG_ERRORES);

            Assert.Equal(folio, Convert.ToInt32(db.Scalar("SELECT Id FROM FolioProducto")));
            foreach (string clave in new[] { "PRDA1", "PRDA2" })
            {
                Assert.Equal(1, Count(Sae + "INVE01", "CVE_ART", clave));
                Assert.Equal(6, Count(Sae + "PRECIO_X_PROD01", "CVE_ART", clave));
                Assert.Equal("P01", db.Scalar("SELECT CVE_PROV FROM " + Sae + "PRVPROD01 WHERE CVE_ART = @k", DatabaseFixture.P("@k", clave)));
                Assert.Equal(2, Count(Sae + "MULT01", "CVE_ART", clave));
                Assert.Equal(1, Count(LinkedErp + "INVEERP16", "CVE_ART", clave));
                Assert.Equal(1, Count(LinkedErp + "INVEERP23", "CVE_ART", clave));
                Assert.Equal(folio.ToString(), db.Scalar("SELECT Folio FROM HistorialRegistros WHERE ClaveForanea = @k", DatabaseFixture.P("@k", clave)));
                Assert.Equal(folio, Convert.ToInt32(db.Scalar("SELECT CLV_ALTA FROM inve_altas WHERE CLV_ART = @k", DatabaseFixture.P("@k", clave))));
            }
            Assert.Equal(10.0, Convert.ToDouble(db.Scalar("SELECT PRECIO FROM " + Sae + "PRECIO_X_PROD01 WHERE CVE_ART = 'PRDA1' AND CVE_PRECIO = 1")));
            Assert.Equal("ANA", db.Scalar("SELECT Comprador FROM " + LinkedErp + "INVEERP16 WHERE CVE_ART = 'PRDA1'"));
        }

        [Fact]
        public void OneFailingProductRollsBackTheWholeBatch()
        {
            ProductoServices service = ProductoServices.getInstance();
            // Warehouse 99 has no stock table, so the second product cannot be written there.
            bool saved = service.save(new Usuario { Name = "prod" }, new List<Producto> { NewProducto("PRDB1", 10) }, Almacenes(16, 99));

            Assert.False(saved);
            Assert.Equal(0, Count(Sae + "INVE01", "CVE_ART", "PRDB1"));
            Assert.Equal(0, Count(Sae + "MULT01", "CVE_ART", "PRDB1"));
            Assert.Equal(0, Count(LinkedErp + "INVEERP16", "CVE_ART", "PRDB1"));
            Assert.Equal(0, Count("HistorialRegistros", "ClaveForanea", "PRDB1"));
            Assert.Equal(0, Count("inve_altas", "CLV_ART", "PRDB1"));

            // The same instance takes the next batch on a new transaction.
            Assert.True(service.save(new Usuario { Name = "prod" }, new List<Producto> { NewProducto("PRDB2", 10) }, Almacenes(26)), service.LOG_ERRORES);
            Assert.Equal(1, Count(LinkedErp + "INVEERP26", "CVE_ART", "PRDB2"));
        }
    }
}
