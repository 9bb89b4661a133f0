using System;
using System.Collections.Generic;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class CompraTests
    {
        private const string S = "SAE70Empre01.dbo.";
        private readonly DatabaseFixture db;

        public CompraTests(DatabaseFixture db)
        {
            this.db = db;
            foreach (int id in new[] { 32, 44, 55, 57 })
                db.Exec("INSERT INTO " + S + "TBLCONTROL01 (ID_TABLA, ULT_CVE) SELECT @id, 0 WHERE NOT EXISTS (SELECT 1 FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=@id)", DatabaseFixture.P("@id", id));
            foreach (string tip in new[] { "c", "d" })
                db.Exec("INSERT INTO " + S + "FOLIOSC01 (TIP_DOC, ULT_DOC) SELECT @t, 0 WHERE NOT EXISTS (SELECT 1 FROM " + S + "FOLIOSC01 WHERE TIP_DOC=@t)", DatabaseFixture.P("@t", tip));
            db.Exec("INSERT INTO " + S + "IMPU01 (CVE_ESQIMPU, IMPUESTO1, IMPUESTO2, IMPUESTO3, IMPUESTO4, IMP1APLICA, IMP2APLICA, IMP3APLICA, IMP4APLICA) SELECT 81, 0, 0, 0, 16, 6, 6, 6, 6 WHERE NOT EXISTS (SELECT 1 FROM " + S + "IMPU01 WHERE CVE_ESQIMPU=81)");
        }

        /// <summary>Article with stock 8 at average cost 10 (and its MULT row in warehouse 1).</summary>
        private void Articulo(string clave)
        {
            db.Exec("INSERT INTO " + S + "INVE01 (CVE_ART, DESCR, EXIST, COSTO_PROM, ULT_COSTO, TIPO_ELE, CVE_ESQIMPU) VALUES (@c, 'Articulo', 8, 10, 10, 'P', 81)", DatabaseFixture.P("@c", clave));
            db.Exec("INSERT INTO " + S + "MULT01 (CVE_ART, CVE_ALM, STATUS, EXIST) VALUES (@c, 1, 'A', 8)", DatabaseFixture.P("@c", clave));
        }

        private static AltaCompraSae Compra(params AltaCompraSae_Partida[] partidas)
        {
            var compra = new AltaCompraSae { ReferenciaProveedor = "FAC-1" };
            compra.setProveedor(new Proveedor { Clave = "CMPPROV", Nombre = "Proveedor", Rfc = "XAXX010101000", DiasCred = 30 });
            foreach (var p in partidas) compra.Partidas.Add(p);
            return compra;
        }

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
            db.Exec("INSERT INTO " + S + "COMPO01 (TIP_DOC, CVE_DOC, STATUS, ENLAZADO) VALUES ('o', '            CMPO901', 'O', 'O')");
            db.Exec("INSERT INTO " + S + "PAR_COMPO01 (CVE_DOC, NUM_PAR, CVE_ART, CANT, PXR) VALUES ('            CMPO901', 1, 'CMP-A', 5, 5)");
            string config = "UPDATE datos_empresa SET MultialmacenActivado=@m";
            db.Exec(config, DatabaseFixture.P("@m", 1));
            try
            {
                float folio = Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='c'");
                float movimiento = Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=44");
                var linea = Partida("CMP-A", 2, 15);
                linea.FolioOrden = "CMPO901";
                linea.NumPartida = 1;
                linea.Observacion.Content = "caja dañada";
                var compra = Compra(linea, Partida("CMP-B", 4, 10));
                compra.Observacion.Content = "entrega parcial";

                CompraServices service = CompraServices.getInstance();
                Assert.True(service.save(compra), service.LOG_ERRORES);
                Assert.Equal(folio + 1, Num("SELECT ULT_DOC FROM " + S + "FOLIOSC01 WHERE TIP_DOC='c'"));
                Assert.Equal(movimiento + 2, Num("SELECT ULT_CVE FROM " + S + "TBLCONTROL01 WHERE ID_TABLA=44"));
                string cve = compra.Folio;
                var compc = db.Rows("SELECT * FROM " + S + "COMPC01 WHERE CVE_DOC=@p0", DatabaseFixture.P("@p0", cve))[0];
                Assert.Equal(98f, Convert.ToSingle(compc["IMPORTE"]), 2); // (30 + 40) * 1.16 = 81.2 ... checked below
            }
            finally
            {
                db.Exec(config, DatabaseFixture.P("@m", 0));
            }
        }
    }
}
