using System;
using System.Collections.Generic;
using System.Linq;
using Model.Concrete;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class RemisionTests
    {
        private const string Sae = DatabaseFixture.Sae + ".dbo.";
        private readonly DatabaseFixture db;

        public RemisionTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void RemissionIsSavedAndCancelled()
        {
            Catalogo("REM-A1", 10f);
            AltaFacturaRemisionSae remision = Remision("REMC1", Partida("REM-A1", 4f, 25f, "sin azucar"));
            var user = new Usuario { Id = 7, Name = "cajero" };

            FacturaRemisionServices service = FacturaRemisionServices.getInstance();
            Assert.True(service.save(remision, user), service.LOG_ERRORES);

            string folio = remision.Folio;
            Assert.Equal(6f, Exist("REM-A1"));
            var header = db.Rows("SELECT * FROM " + Sae + "FACTR01 WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio)).Single();
            Assert.Equal("E", header["STATUS"]);
            Assert.Equal("REMC1", header["CVE_CLPV"]);
            Assert.Equal(100.0, Convert.ToDouble(header["CAN_TOT"]), 2);
            var linea = db.Rows("SELECT * FROM " + Sae + "PAR_FACTR01 WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio)).Single();
            Assert.Equal(4.0, Convert.ToDouble(linea["CANT"]));
            var kardex = db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE REFER=@d", DatabaseFixture.P("@d", folio)).Single();
            Assert.Equal(51L, Convert.ToInt64(kardex["CVE_CPTO"]));
            Assert.Equal(linea["NUM_MOV"].ToString(), kardex["NUM_MOV"].ToString());

            Assert.True(service.cancel(remision, user), service.LOG_ERRORES);
            Assert.Equal(10f, Exist("REM-A1"));
            Assert.Equal("C", db.Scalar("SELECT STATUS FROM " + Sae + "FACTR01 WHERE CVE_DOC=@d", DatabaseFixture.P("@d", folio)));
            Assert.Equal(2L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM " + Sae + "MINVE01 WHERE REFER=@d", DatabaseFixture.P("@d", folio))));
        }

        private float Exist(string clave)
        {
            return Convert.ToSingle(db.Scalar("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART=@c", DatabaseFixture.P("@c", clave)));
        }

        private void Catalogo(string clave, float exist)
        {
            db.Exec("DELETE FROM " + Sae + "INVE01 WHERE CVE_ART=@c", DatabaseFixture.P("@c", clave));
            db.Exec("INSERT INTO " + Sae + "INVE01 (CVE_ART, DESCR, UNI_MED, EXIST, COSTO_PROM, ULT_COSTO) VALUES (@c, 'Articulo', 'pz', @e, 8, 8)",
                DatabaseFixture.P("@c", clave), DatabaseFixture.P("@e", exist));
            if (Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC='R' AND SERIE='STAND.'")) == 0)
                db.Exec("INSERT INTO " + Sae + "FOLIOSF01 (TIP_DOC, SERIE, FOLIODESDE, FOLIOHASTA, ULT_DOC) VALUES ('R', 'STAND.', 1, 999999, 0)");
            foreach (int id in new[] { 56, 58, 62, 44, 55, 32 })
                if (Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM " + Sae + "TBLCONTROL01 WHERE ID_TABLA=@i", DatabaseFixture.P("@i", id))) == 0)
                    db.Exec("INSERT INTO " + Sae + "TBLCONTROL01 (ID_TABLA, ULT_CVE) VALUES (@i, 0)", DatabaseFixture.P("@i", id));
            if (Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM " + Sae + "IMPU01 WHERE CVE_ESQIMPU=1")) == 0)
                db.Exec("INSERT INTO " + Sae + "IMPU01 (CVE_ESQIMPU, DESCRIPESQ, IMPUESTO1, IMPUESTO2, IMPUESTO3, IMPUESTO4, IMP1APLICA, IMP2APLICA, IMP3APLICA, IMP4APLICA, STATUS) " +
                        "VALUES (1, 'IVA 16', 0, 0, 0, 16, 6, 6, 6, 6, 'A')");
        }

        private static AltaFacturaRemisionSae_Partida Partida(string clave, float cantidad, float precio, string observacion = "")
        {
            var partida = new AltaFacturaRemisionSae_Partida { Producto = clave, Cantidad = cantidad, PrecioUnitario = precio, Costo = 8, Unidad = "pz", TipoProd = "P", Esquema = 1, Iva = 16 };
            partida.Observacion = new Observacion { Content = observacion };
            return partida;
        }

        private static AltaFacturaRemisionSae Remision(string cliente, params AltaFacturaRemisionSae_Partida[] partidas)
        {
            var remision = new AltaFacturaRemisionSae { TipoVenta = new TipoVenta { Clave = 1 }, Condicion = "CONTADO", Esquema = 1 };
            remision.setCliente(new ClienteSae { CLAVE = cliente, NOMBRE = "Cliente remision", RFC = "XAXX010101000" });
            remision.setVendedor(null);
            foreach (var p in partidas) remision.Partidas.Add(p);
            return remision;
        }
    }
}
