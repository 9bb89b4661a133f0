using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class FacturaTests
    {
        private const string Sae = DatabaseFixture.Sae + ".dbo.";
        private static readonly object ftpLock = new object();
        private static DatabaseFixture ftpOwner;
        private static string ftpUrl, ftpDir;
        private readonly DatabaseFixture db;
        private readonly Usuario usuario = new Usuario { Id = 7, Name = "Cajero" };

        public FacturaTests(DatabaseFixture db)
        {
            this.db = db;
            // Counters and folio series the documents take their keys from; shared, so only added when missing.
            foreach (int id in new[] { 32, 44, 55, 56, 58, 62 })
                db.Exec("INSERT INTO " + Sae + "TBLCONTROL01 (ID_TABLA, ULT_CVE) SELECT @id, 0 WHERE NOT EXISTS (SELECT 1 FROM " + Sae + "TBLCONTROL01 WHERE ID_TABLA = @id)", DatabaseFixture.P("@id", id));
            foreach (string tipo in new[] { "F", "D" })
                db.Exec("INSERT INTO " + Sae + "FOLIOSF01 (TIP_DOC, SERIE, ULT_DOC) SELECT @t, 'STAND.', 0 WHERE NOT EXISTS (SELECT 1 FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC = @t AND SERIE = 'STAND.')", DatabaseFixture.P("@t", tipo));
            db.Exec("INSERT INTO " + Sae + "IMPU01 (CVE_ESQIMPU, IMPUESTO1, IMPUESTO2, IMPUESTO3, IMPUESTO4, IMP1APLICA, IMP2APLICA, IMP3APLICA, IMP4APLICA) SELECT 9101, 0, 0, 0, 16, 6, 6, 6, 6 WHERE NOT EXISTS (SELECT 1 FROM " + Sae + "IMPU01 WHERE CVE_ESQIMPU = 9101)");
        }

        /// <summary>Customer (SAE and ERP, balance 100, 30 days) and article (stock 10 in INVE and warehouse 1).</summary>
        private ClienteSae Seed(string cliente, string articulo, float existencia = 10)
        {
            db.Exec("INSERT INTO " + Sae + "CLIE01 (CLAVE, STATUS, NOMBRE, RFC, SALDO) VALUES (@c, 'A', 'Cliente Factura', 'XAXX010101000', 100)", DatabaseFixture.P("@c", cliente));
            db.Exec("INSERT INTO CATALOGO_CLIENTES (CLAVE, NOMBRE, DIASCRED, SALDO) VALUES (@c, 'Cliente Factura', 30, 100)", DatabaseFixture.P("@c", cliente));
            db.Exec("INSERT INTO " + Sae + "INVE01 (CVE_ART, DESCR, EXIST, COSTO_PROM, CVE_ESQIMPU) VALUES (@a, 'Articulo', @e, 20, 9101)", DatabaseFixture.P("@a", articulo), DatabaseFixture.P("@e", existencia));
            db.Exec("INSERT INTO " + Sae + "MULT01 (CVE_ART, CVE_ALM, STATUS, EXIST) VALUES (@a, 1, 'A', @e)", DatabaseFixture.P("@a", articulo), DatabaseFixture.P("@e", existencia));
            return new ClienteSae { CLAVE = cliente, NOMBRE = "Cliente Factura", RFC = "XAXX010101000", SALDO = 100 };
        }

        private static AltaFacturaSae_Partida Partida(string articulo, float cantidad)
        {
            var partida = new AltaFacturaSae_Partida { Producto = articulo, Cantidad = cantidad, PrecioUnitario = 50, Costo = 20, Iva = 16, Esquema = 9101, TipoProd = "P", Unidad = "pz", NumeroAlmacen = 1 };
            partida.Observacion.Content = "partida";
            return partida;
        }

        private static AltaFacturaSae Factura(ClienteSae cliente, params AltaFacturaSae_Partida[] partidas)
        {
            var factura = new AltaFacturaSae { TipoFactura = "Directa", TipoVenta = new TipoVenta { Clave = 1 }, NumeroAlmacen = 1, Esquema = 9101 };
            factura.setCliente(cliente);
            factura.setVendedor(new VEND { CVE_VEND = "V1", NOMBRE = "Vendedor" });
            factura.Observacion.Content = "Entrega en tienda";
            foreach (var partida in partidas) factura.Partidas.Add(partida);
            return factura;
        }

        /// <summary>A local FTP server (pyftpdlib) with the folders the services upload to; AppConfig.UrlFtp points at it.</summary>
        private string Ftp()
        {
            lock (ftpLock)
            {
                if (ftpOwner != db)
                {
                    int port = DatabaseFixture.FreePort();
                    ftpDir = Path.Combine(db.DataDir, "ftp-facturas");
                    Directory.CreateDirectory(Path.Combine(ftpDir, "Transferencia", "FACTF"));
                    Directory.CreateDirectory(Path.Combine(ftpDir, "Transferencia", "Cancelacion", "FACTF"));
                    db.Start("/usr/bin/python3", string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"{1}\" -u FTP_USER -P FTP_PASSWORD", port, ftpDir), null, port);
                    ftpUrl = string.Format("ftp://127.0.0.1:{0}/", port);
                    ftpOwner = db;
                }
                return ftpUrl;
            }
        }

        private object Value(string sql, params object[] args)
        {
            var parameters = args.Select((a, i) => DatabaseFixture.P("@p" + i, a)).ToArray();
            return db.Scalar(sql, parameters);
        }

        [Fact]
        public void InvoiceIsSavedAndCancelled()
        {
            ClienteSae cliente = Seed("FAC-C1", "FAC-A1");
            string url = AppConfig.UrlFtp;
            try
            {
                AppConfig.UrlFtp = Ftp();
                db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 1");
                AltaFacturaSae factura = Factura(cliente, Partida("FAC-A1", 3));

                FacturaServices services = FacturaServices.getInstance();
                Assert.True(services.save(factura, usuario), services.LOG_ERRORES);

                string folio = factura.Folio;
                Assert.Equal(Convert.ToInt32(folio.Trim()), Convert.ToInt32(Value("SELECT ULT_DOC FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC = 'F'")));
                var header = db.Rows("SELECT * FROM " + Sae + "FACTF01 WHERE CVE_DOC = @p", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal("E", header["STATUS"]);
                Assert.Equal(174.0, Convert.ToDouble(header["IMPORTE"]), 2);
                Assert.Equal("Entrega en tienda", Value("SELECT STR_OBS FROM " + Sae + "OBS_DOCF01 WHERE CVE_OBS = @p0", header["CVE_OBS"]));
                Assert.Equal("Cliente Factura", Value("SELECT NOMBRE FROM " + Sae + "INFCLI01 WHERE CVE_INFO = @p0", header["DAT_MOSTR"]));
                Assert.Equal("    2", Value("SELECT CVE_ACTIVIDAD FROM " + Sae + "BITA01 WHERE CVE_BITA = @p0", header["CVE_BITA"]));
                var linea = db.Rows("SELECT * FROM " + Sae + "PAR_FACTF01 WHERE CVE_DOC = @p", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal(3.0, Convert.ToDouble(linea["CANT"]));
                var kardex = db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE REFER = @p", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal(linea["NUM_MOV"].ToString(), kardex["NUM_MOV"].ToString());
                Assert.Equal(51, Convert.ToInt32(kardex["CVE_CPTO"]));
                Assert.Equal(7.0, Convert.ToDouble(kardex["EXISTENCIA"]));
                Assert.Equal(174.0, Convert.ToDouble(Value("SELECT IMPORTE FROM " + Sae + "CUEN_M01 WHERE DOCTO = @p0", folio)), 2);
                Assert.Equal(274.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C1'")), 2);
                Assert.Equal(274.0, Convert.ToDouble(Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = 'FAC-C1'")), 2);
                Assert.Equal(7.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A1'")));
                Assert.Equal(7.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "MULT01 WHERE CVE_ART = 'FAC-A1'")));
                Assert.Equal(3.0, Convert.ToDouble(Value("SELECT CANT_MES1 FROM EstVentasRefacciones WHERE CVE_ART = 'FAC-A1'")));
                Assert.Single(Directory.GetFiles(Path.Combine(ftpDir, "Transferencia", "FACTF"), "*FactF" + folio.Trim() + ".xml"));

                // Cancel, with the invoice as the front end loads it back.
                cliente.SALDO = 274;
                AltaFacturaSae cancelar = Factura(cliente);
                cancelar.Folio = folio;
                foreach (PAR_FACTF par in new SqlPAR_FACTFRepository().getBy(folio)) cancelar.Partidas.Add(AltaFacturaSae_Partida.FromPartidaFactF(par));
                Assert.True(services.Cancel(cancelar, usuario), services.LOG_ERRORES);

                Assert.Equal("C", Value("SELECT STATUS FROM " + Sae + "FACTF01 WHERE CVE_DOC = @p0", folio));
                Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "CUEN_M01 WHERE DOCTO = @p0", folio)));
                Assert.Equal(100.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C1'")), 2);
                Assert.Equal(100.0, Convert.ToDouble(Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = 'FAC-C1'")), 2);
                Assert.Equal(10.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A1'")));
                var reverso = db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE REFER = @p AND SIGNO = 1", DatabaseFixture.P("@p", folio)).Single();
                Assert.Equal(kardex["NUM_MOV"].ToString(), reverso["MOV_ENLAZADO"].ToString());
                Assert.Equal(10.0, Convert.ToDouble(reverso["EXISTENCIA"]));
                Assert.Equal(0.0, Convert.ToDouble(Value("SELECT CANT_MES1 FROM EstVentasRefacciones WHERE CVE_ART = 'FAC-A1'")));
                Assert.Contains(Directory.GetFiles(Path.Combine(ftpDir, "Transferencia", "Cancelacion", "FACTF")), f => File.ReadAllText(f).Contains("<CVE_DOC>" + folio + "</CVE_DOC>"));
            }
            finally
            {
                AppConfig.UrlFtp = url;
                db.Exec("UPDATE datos_empresa SET MultialmacenActivado = 0");
            }
        }

        /// <summary>An issued invoice of 3 units at 50 + 16% IVA (174) for the customer, written as SAE holds it.</summary>
        private void FacturaEmitida(string folio, string cliente, string articulo)
        {
            db.Exec("INSERT INTO " + Sae + "FACTF01 (TIP_DOC, CVE_DOC, CVE_CLPV, STATUS, ENLAZADO, TIP_DOC_E, IMPORTE) VALUES ('F', @f, @c, 'E', 'O', '', 174)", DatabaseFixture.P("@f", folio), DatabaseFixture.P("@c", cliente));
            db.Exec("INSERT INTO " + Sae + "PAR_FACTF01 (CVE_DOC, NUM_PAR, CVE_ART, CANT, PXS, PREC, IMPU4, TIPO_PROD, UNI_VENTA, NUM_ALM, CVE_ESQ) VALUES (@f, 1, @a, 3, 3, 50, 16, 'P', 'pz', 1, 9101)", DatabaseFixture.P("@f", folio), DatabaseFixture.P("@a", articulo));
            db.Exec("UPDATE " + Sae + "CLIE01 SET SALDO = 274 WHERE CLAVE = @c", DatabaseFixture.P("@c", cliente));
            db.Exec("UPDATE CATALOGO_CLIENTES SET SALDO = 274 WHERE CLAVE = @c", DatabaseFixture.P("@c", cliente));
        }

        private static AltaFacturaDevolucionSae Devolucion(ClienteSae cliente, string tipo)
        {
            var devolucion = new AltaFacturaDevolucionSae { TipoFactura = tipo, TipoVenta = new TipoVenta { Clave = 1 }, Esquema = 9101 };
            devolucion.setCliente(cliente);
            devolucion.setVendedor(new VEND { CVE_VEND = "V1", NOMBRE = "Vendedor" });
            devolucion.Observacion.Content = "Producto danado";
            return devolucion;
        }

        [Fact]
        public void InvoiceReturnIsSavedAndCancelled()
        {
            ClienteSae cliente = Seed("FAC-C2", "FAC-A2");
            FacturaEmitida("FAC-F2", "FAC-C2", "FAC-A2");
            AltaFacturaDevolucionSae devolucion = Devolucion(cliente, "Factura");
            foreach (PAR_FACTF par in new SqlPAR_FACTFRepository().getBy("FAC-F2"))
            {
                var partida = AltaFacturaDevolucionSae_Partida.FromPartidaFactura(AltaFacturaSae_Partida.FromPartidaFactF(par), "FAC-F2");
                partida.Esquema = par.CVE_ESQ;
                devolucion.Partidas.Add(partida);
            }

            FacturaDevolucionServices services = FacturaDevolucionServices.getInstance();
            Assert.True(services.save(devolucion, usuario), services.LOG_ERRORES);

            string folio = devolucion.Folio;
            Assert.Equal(Convert.ToInt32(folio.Trim()), Convert.ToInt32(Value("SELECT ULT_DOC FROM " + Sae + "FOLIOSF01 WHERE TIP_DOC = 'D'")));
            var header = db.Rows("SELECT * FROM " + Sae + "FACTD01 WHERE CVE_DOC = @p", DatabaseFixture.P("@p", folio)).Single();
            Assert.Equal("E", header["STATUS"]);
            Assert.Equal("F", header["TIP_DOC_E"]);
            Assert.Equal(174.0, Convert.ToDouble(header["IMPORTE"]), 2);
            var linea = db.Rows("SELECT * FROM " + Sae + "PAR_FACTD01 WHERE CVE_DOC = @p", DatabaseFixture.P("@p", folio)).Single();
            var kardex = db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE REFER = @p", DatabaseFixture.P("@p", folio)).Single();
            Assert.Equal(linea["NUM_MOV"].ToString(), kardex["NUM_MOV"].ToString());
            Assert.Equal(2, Convert.ToInt32(kardex["CVE_CPTO"]));
            Assert.Equal(13.0, Convert.ToDouble(kardex["EXISTENCIA"]));
            Assert.Equal(13.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A2'")));
            var abono = db.Rows("SELECT * FROM " + Sae + "CUEN_DET01 WHERE DOCTO = @p", DatabaseFixture.P("@p", folio)).Single();
            Assert.Equal("FAC-F2", abono["REFER"]);
            Assert.Equal(174.0, Convert.ToDouble(abono["IMPORTE"]), 2);
            Assert.Equal(100.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C2'")), 2);
            Assert.Equal(100.0, Convert.ToDouble(Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = 'FAC-C2'")), 2);
            Assert.Equal(2L, Convert.ToInt64(Value("SELECT COUNT(*) FROM " + Sae + "DOCTOSIGF01 WHERE CVE_DOC IN (@p0, 'FAC-F2') AND CVE_DOC_E IN (@p0, 'FAC-F2')", folio)));
            Assert.Equal(0.0, Convert.ToDouble(Value("SELECT PXS FROM " + Sae + "PAR_FACTF01 WHERE CVE_DOC = 'FAC-F2'")));
            var factura = db.Rows("SELECT ENLAZADO, TIP_DOC_E FROM " + Sae + "FACTF01 WHERE CVE_DOC = 'FAC-F2'").Single();
            Assert.Equal("T", factura["ENLAZADO"]);
            Assert.Equal("D", factura["TIP_DOC_E"]);

            // Cancel, with the return as the front end loads it back.
            cliente.SALDO = 100;
            AltaFacturaDevolucionSae cancelar = Devolucion(cliente, "Factura");
            cancelar.Folio = folio;
            foreach (PAR_FACTD par in new SqlPAR_FACTDRepository().getBy(folio)) cancelar.Partidas.Add(AltaFacturaDevolucionSae_Partida.FromPartidaFactD(par));
            Assert.True(services.cancel(cancelar, usuario), services.LOG_ERRORES);

            Assert.Equal("C", Value("SELECT STATUS FROM " + Sae + "FACTD01 WHERE CVE_DOC = @p0", folio));
            Assert.Equal(10.0, Convert.ToDouble(Value("SELECT EXIST FROM " + Sae + "INVE01 WHERE CVE_ART = 'FAC-A2'")));
            var reverso = db.Rows("SELECT * FROM " + Sae + "MINVE01 WHERE REFER = @p AND CVE_CPTO = 56", DatabaseFixture.P("@p", folio)).Single();
            Assert.Equal(kardex["NUM_MOV"].ToString(), reverso["MOV_ENLAZADO"].ToString());
            Assert.Equal(274.0, Convert.ToDouble(Value("SELECT SALDO FROM " + Sae + "CLIE01 WHERE CLAVE = 'FAC-C2'")), 2);
            Assert.Equal(274.0, Convert.ToDouble(Value("SELECT SALDO FROM CATALOGO_CLIENTES WHERE CLAVE = 'FAC-C2'")), 2);
        }
    }
}
