/*
 * Checks derived properties of line entities in memory, with no database: purchase line taxes,
 * transfer box counts and the pending quantity of a purchase. Each test sets plain properties and
 * reads the computed ones back.
 */
using Model.Entities;
using Xunit;

namespace Model.Tests
{
    public class ReglasPartidaTests
    {
        [Fact]
        public void LineTaxesApplyIepsThenIvaOnTheDiscountedAmount()
        {
            // Traced: 10 × 10 = 100; a 10% discount is 10, leaving 90; IEPS 8% of 90 is 7.2; IVA
            // 16% of 90 + 7.2 = 97.2 is 15.552. With IEPS 0 the IVA base is just 90, so 14.4.
            var partida = new AltaCompraSae_Partida { Cantidad = 10, CostoPorUnidad = 10, Descuento = 10, Ieps = 8, Iva = 16 };
            Assert.Equal(100f, partida.TotalPartida);
            Assert.Equal(10f, partida.TotalDescuento, 3);
            Assert.Equal(7.2f, partida.TotalIeps, 3);
            Assert.Equal(15.552f, partida.TotalIva, 3);

            partida.Ieps = 0;
            Assert.Equal(0f, partida.TotalIeps);
            Assert.Equal(14.4f, partida.TotalIva, 3);
        }

        [Fact]
        public void TransferBoxesCountAPackOfOneAsOneBox()
        {
            // Before any quantity a line has no boxes.
            Assert.Equal(0f, new AltaTraspasoSae_Partida { UnidadEmpaque = 1 }.Cajas);
            var partida = new AltaTraspasoSae_PartidaReparticion { UnidadEmpaque = 1 };
            Assert.Equal(0f, partida.Cajas);
            partida.CantidadCM = 10;
            partida.CantidadCB = 5;
            partida.CantidadFM = 10;
            Assert.Equal(1f, partida.Cajas);
            partida.CantidadFM = 35;
            Assert.Equal(1f, partida.Cajas);
            Assert.Equal(1f, partida.UnidadEmpaque);
            partida.UnidadEmpaque = 12;
            Assert.Equal(5f, partida.Cajas);
        }

        [Fact]
        public void PendingQuantityNeverGoesBelowZero()
        {
            // Expected 10 − 4 = 6, while 10 − 12 would be −2 and is held at 0.
            Assert.Equal(6f, new PXRCompras(4, 10).CantidaAActualizar);
            Assert.Equal(0f, new PXRCompras(12, 10).CantidaAActualizar);
        }
    }
}
