/*
 * Builds the records that a purchase return writes: the return header (COMPD), and for each
 * returned item a return line (PAR_COMPD) and an inventory movement (KardexSae7). It also builds a
 * supplier payment detail (PAGA_DET), the pair of DOCTOSIGC rows that link a return line and its
 * purchase line in both directions, and a snapshot of an item's stock figures. Every method is
 * static and only copies fields from the caller's objects plus fixed codes. None of them reads or
 * writes storage, so folios, movement numbers, existence and costs must already be worked out by
 * the caller. The two kardex builders each use a private average-cost helper: getKardex writes
 * SIGNO -1, and getKardexCancelacion writes SIGNO 1 with a linked movement number.
 */
using Model.Entities;
using System;
using System.Linq;
using Model.Helpers;

namespace Model.Services
{
    public class FactoryCompraDevolucionServices
    {
        /// <summary>
        /// Maps the return header. FOLIO is parsed from the trimmed FolioDevolucion, so a folio
        /// with non-digit characters or one beyond int range throws, and a null folio throws before
        /// parsing. TIP_DOC_E is "O" only when TipoDevolucion equals "Directa" exactly
        /// (case-sensitive); any other value gives "c". FECHA_PAG reuses FechaDoc. Only tax totals
        /// 1 (IEPS) and 4 (IVA) are filled, and DOC_ANT points back to the purchase with
        /// TIP_DOC_ANT "c".
        /// </summary>
        public static COMPD getCompD(AltaCompraDevolucionSae devolucionSae, DateTime dateServer, int numeroAlmacen)
        {
            COMPD compd = new COMPD()
            {
                TIP_DOC = "d",
                CVE_DOC = devolucionSae.FolioDevolucion,
                CVE_CLPV = devolucionSae.ClaveProveedor,
                STATUS = "E",
                SU_REFER = devolucionSae.ReferenciaProveedor,
                FECHA_DOC = devolucionSae.FechaDoc,
                FECHA_REC = devolucionSae.FechaRec,
                FECHA_PAG = devolucionSae.FechaDoc,
                FECHA_CANCELA = null,
                CAN_TOT = devolucionSae.Subtotal,
                IMP_TOT1 = devolucionSae.TotalIeps,
                IMP_TOT2 = 0,
                IMP_TOT3 = 0,
                IMP_TOT4 = devolucionSae.TotalIva,
                DES_TOT = devolucionSae.TotalDescuento,
                DES_FIN = 0,
                TOT_IND = 0,
                OBS_COND = devolucionSae.EntregarA,
                CVE_OBS = 0,
                NUM_ALMA = numeroAlmacen,
                ACT_CXP = "S",
                ACT_COI = "N",
                ENLAZADO = "O",
                TIP_DOC_E = devolucionSae.TipoDevolucion.Equals("Directa") ? "O" : "c",
                NUM_MONED = 1,
                TIPCAMB = 1,
                NUM_PAGOS = 1,
                FECHAELAB = dateServer,
                SERIE = "",
                FOLIO = Convert.ToInt32(devolucionSae.FolioDevolucion.Trim()),
                CTLPOL = 0,
                ESCFD = "N",
                CONTADO = "N",
                BLOQ = "N",
                DES_FIN_PORC = 0,
                DES_TOT_PORC = devolucionSae.DescuentoSugerido,
                IMPORTE = devolucionSae.Importe,
                TIP_DOC_ANT = "c",
                DOC_ANT = devolucionSae.NumeroCompra,
                TIP_DOC_SIG = null,
                DOC_SIG = null
            };
            return compd;
        }
        /// <summary>
        /// Builds the outgoing return movement for one item (SIGNO -1). EXIST_G and EXISTENCIA both
        /// take producto.Existencia, and calcularCostoPromedio treats that figure as the stock left
        /// after the return, so both must be the post-return quantity. The starting and general
        /// average cost come from producto.CostoPromedio, and FECHAELAB uses the dateServer that
        /// the caller supplies.
        /// </summary>
        public static KardexSae7 getKardex(AltaCompraDevolucionSae devolucion, AltaCompraDevolucionSae_Partida producto, DateTime dateServer, int numeroAlmacen)
        {
            KardexSae7 kardex = new KardexSae7()
            {
                CVE_ART = producto.Producto,
                ALMACEN = numeroAlmacen,
                NUM_MOV = producto.NumeroMovimientoKardex,
                CVE_CPTO = 52, //52 devolucion de compra
                FECHA_DOCU = devolucion.FechaDoc,
                TIPO_DOC = "d",
                REFER = devolucion.FolioDevolucion,
                CLAVE_CLPV = devolucion.Proveedor.Clave,
                VEND = "",
                CANT = producto.Cantidad,
                CANT_COST = 0,
                PRECIO = 0,
                COSTO = producto.CostoDevolucion,
                AFEC_COI = null,
                CVE_OBS = producto.ClaveObservacionKardex,
                REG_SERIE = 0,
                UNI_VENTA = producto.UnidadMedida,
                E_LTPD = 0,
                EXIST_G = producto.Existencia,
                EXISTENCIA = producto.Existencia,
                TIPO_PROD = "P",
                FACTOR_CON = 1,
                FECHAELAB = dateServer,
                CTLPOL = null,
                CVE_FOLIO = producto.ClaveFolioKardex.ToString(),
                SIGNO = -1,
                COSTEADO = "S",
                COSTO_PROM_INI = producto.CostoPromedio,
                COSTO_PROM_FIN = calcularCostoPromedio(producto),
                DESDE_INVE = "N",
                MOV_ENLAZADO = 0,
                COSTO_PROM_GRAL = producto.CostoPromedio
            };

            return kardex;
        }
        /// <summary>
        /// Takes Existencia as the stock after the return. It rebuilds the value before the return
        /// as CostoPromedio*(Existencia+Cantidad), removes CostoDevolucion*Cantidad, and spreads
        /// the rest over Existencia. Example: CostoPromedio 10, Existencia 8, Cantidad 2,
        /// CostoDevolucion 12 gives 10*10=100, then 100-24=76, then 76/8=9.5.
        /// </summary>
        private static float calcularCostoPromedio(AltaCompraDevolucionSae_Partida producto)
        {
            float sumatoriaInicial = producto.CostoPromedio * (producto.Existencia + producto.Cantidad);
            float sumatoriaFinal = sumatoriaInicial - (producto.CostoDevolucion * producto.Cantidad);
            float costoPromedio = 0;
            float divisor = producto.Existencia;
            // Returns 0 instead of dividing when no stock is left (for example, after returning
            // everything) or when the remaining value is zero or negative, which avoids a division
            // by zero and a negative average.
            if (sumatoriaFinal > 0 && divisor > 0)
            {
                costoPromedio = sumatoriaFinal / divisor;
            }
            return costoPromedio;
        }
        /// <summary>
        /// Maps one return line. PXR is set to the full Cantidad. Tax rates and their apply flags
        /// are copied as they are from impu, while only totals 1 and 4 carry amounts. ACT_INV is
        /// "S" only when TipoProducto equals "P". A null TipoProducto or a null Observacion throws
        /// here.
        /// </summary>
        public static PAR_COMPD getParCompD(AltaCompraDevolucionSae_Partida producto, IMPU impu, int numeroAlmacen)
        {
            PAR_COMPD parCompd = new PAR_COMPD()
            {
                CVE_DOC = producto.FolioDevolucion,
                NUM_PAR = producto.IndexPartida,
                CVE_ART = producto.Producto,
                CANT = producto.Cantidad,
                PXR = producto.Cantidad,
                PREC = producto.PrecioUnitario,
                COST = producto.CostoPorUnidad,
                IMPU1 = impu.IMPUESTO1,
                IMPU2 = impu.IMPUESTO2,
                IMPU3 = impu.IMPUESTO3,
                IMPU4 = impu.IMPUESTO4,
                IMP1APLA = impu.IMP1APLICA,
                IMP2APLA = impu.IMP2APLICA,
                IMP3APLA = impu.IMP3APLICA,
                IMP4APLA = impu.IMP4APLICA,
                TOTIMP1 = producto.TotalIeps,
                TOTIMP2 = 0,
                TOTIMP3 = 0,
                TOTIMP4 = producto.TotalIva,
                DESCU = producto.Descuento,
                ACT_INV = producto.TipoProducto.Equals("P") ? "S" : "N",
                TIP_CAM = 1,
                UNI_VENTA = producto.UnidadMedida,
                TIPO_ELEM = "N",
                TIPO_PROD = producto.TipoProducto,
                CVE_OBS = producto.Observacion.Clave,
                E_LTPD = 0,
                REG_SERIE = 0,
                FACTCONV = 1,
                COST_DEV = producto.CostoDevolucion,
                NUM_ALM = numeroAlmacen,
                MINDIRECTO = 0,
                NUM_MOV = producto.NumeroMovimientoKardex,
                TOT_PARTIDA = producto.TotalPartida,
                MAN_IEPS = "N",
                APL_MAN_IMP = null,
                CUOTA_IEPS = null,
                APL_MAN_IEPS = null,
                MTO_PORC = null,
                MTO_CUOTA = null,
                CVE_ESQ = producto.Esquema
            };
            return parCompd;
        }
        public static PAGA_DET getPagaDet(AltaCompraDevolucionSae devolucion, int diasCredito)
        {
            // FirstOrDefault returns null when Partidas is empty, so reading FolioCompra then
            // throws a NullReferenceException. Cast throws if the first element is not an
            // AltaCompraDevolucionSae_Partida. Only the first line's purchase folio is used as
            // REFER.
            string folioDocumentoAplicar = devolucion.Partidas.Cast<AltaCompraDevolucionSae_Partida>().FirstOrDefault().FolioCompra;
            // Builds the supplier payment entry (SIGNO -1) for the return amount. Example: with
            // FechaDoc on the 1st and diasCredito 30, FECHA_VENC falls 30 days later. FECHAELAB
            // uses the local clock instead of a server date.
            PAGA_DET pagaDet = new PAGA_DET()
            {
                CVE_PROV = devolucion.Proveedor.Clave,
                REFER = folioDocumentoAplicar,
                NUM_CPTO = 8,
                NUM_CARGO = 1,
                ID_MOV = 1,
                CVE_FOLIO = null,
                CVE_OBS = 0,
                NO_FACTURA = devolucion.ReferenciaProveedor,
                DOCTO = devolucion.FolioDevolucion,
                IMPORTE = devolucion.Importe,
                FECHA_APLI = devolucion.FechaDoc,
                FECHA_VENC = devolucion.FechaDoc.AddDays(diasCredito), //SE SUMAN LOS DIAS DE CREDITO
                AFEC_COI = "A",
                NUM_MONED = 1, //pesos
                TCAMBIO = 1,
                IMPMON_EXT = devolucion.Importe,//se supone que es el mismo importe que el documento por que es en pesos mexicanos
                FECHAELAB = System.DateTime.Now,
                CTLPOL = null,
                CVE_BITA = null,
                TIPO_MOV = "A",
                SIGNO = -1,
                CVE_AUT = null,
                USUARIO = 0,
                REF_SIST = null,
                NO_PARTIDA = 1
            };
            return pagaDet;
        }
        /// <summary>
        /// Returns a payment header template. Supplier, references and invoice are empty, the
        /// amount is 0, and all three dates are the current local time; only TIPO_MOV "C", SIGNO 1
        /// and STATUS "A" are fixed. Nothing in this class fills in the rest.
        /// </summary>
        public static PAGA_M getPagaM()
        {
            PAGA_M pagaM = new PAGA_M()
            {
                CVE_PROV = "",
                REFER = "",
                NUM_CARGO = 1,
                NUM_CPTO = 1,
                CVE_FOLIO = null,
                CVE_OBS = 0,
                NO_FACTURA = "",
                DOCTO = "",
                IMPORTE = 0,
                FECHA_APLI = System.DateTime.Now,
                FECHA_VENC = System.DateTime.Now,
                AFEC_COI = "A",
                NUM_MONED = 1,
                TCAMBIO = 1,
                IMPMON_EXT = 0,
                FECHAELAB = System.DateTime.Now,
                CTLPOL = null,
                TIPO_MOV = "C",
                CVE_BITA = null,
                SIGNO = 1,
                CVE_AUT = null,
                USUARIO = 0,
                ENTREGADA = null,
                FECHA_ENTREGA = null,
                REF_SIST = null,
                STATUS = "A",
            };
            return pagaM;
        }
        /// <summary>
        /// Builds the return-side link row: document "d" points back ("A") to purchase "c". Only
        /// the return folio goes through MyHelpers.setFormatClaveSae with width 20, while
        /// FolioCompra is stored raw. PARTIDA holds the return's own line number and PART_E the
        /// purchase line number. getInstanceTipoC writes the mirror row.
        /// </summary>
        public static DOCTOSIGC getInstanceTipoD(AltaCompraDevolucionSae_Partida partida)
        {
            DOCTOSIGC d = new DOCTOSIGC()
            {
                TIP_DOC = "d",
                CVE_DOC = MyHelpers.setFormatClaveSae(partida.FolioDevolucion, 20),
                ANT_SIG = "A",
                TIP_DOC_E = "c",
                CVE_DOC_E = partida.FolioCompra,
                PARTIDA = partida.IndexPartida,
                PART_E = partida.NumPartida,
                CANT_E = partida.Cantidad
            };
            return d;
        }
        public static RegistroHistorialInve getInveHistorial(Inve inve)
        {
            RegistroHistorialInve registroHistorialInve = new RegistroHistorialInve();
            DateTime fechaUltimaCompra = DateTime.Now;
            DateTime fechaUltimaVenta = DateTime.Now;
            // TryParse sets its out value to DateTime.MinValue when parsing fails or the string is
            // null. A failed parse therefore discards the DateTime.Now that was assigned above,
            // and parsing depends on the current culture.
            DateTime.TryParse(inve.FCH_ULTCOM, out fechaUltimaCompra);
            DateTime.TryParse(inve.FCH_ULTVTA, out fechaUltimaVenta);
            Console.WriteLine("VENTA: " + fechaUltimaVenta.ToString());
            Console.WriteLine("COMPRA: " + fechaUltimaCompra.ToString());
            // Only the last-purchase date falls back to now; an unparsable last-sale date stays at
            // DateTime.MinValue.
            if (fechaUltimaCompra.Equals(DateTime.MinValue))
            {
                fechaUltimaCompra = DateTime.Now;
            }
            registroHistorialInve.CVE_ART = inve.CVE_ART;
            registroHistorialInve.EXIST = inve.EXIST;
            registroHistorialInve.FCH_ULTCOM = fechaUltimaCompra;
            registroHistorialInve.FCH_ULTVTA = fechaUltimaVenta;
            registroHistorialInve.COSTO_PROM = inve.COSTO_PROM;
            registroHistorialInve.ULT_COSTO = inve.ULT_COSTO;
            return registroHistorialInve;
        }
        /// <summary>
        /// Builds the mirror of getInstanceTipoD: purchase "c" points forward ("S") to return "d".
        /// Here the purchase folio is formatted and the return folio is raw, and the line numbers
        /// are swapped so that PARTIDA always holds the row's own document line.
        /// </summary>
        public static DOCTOSIGC getInstanceTipoC(AltaCompraDevolucionSae_Partida partida)
        {
            DOCTOSIGC c = new DOCTOSIGC()
            {
                TIP_DOC = "c",
                CVE_DOC = MyHelpers.setFormatClaveSae(partida.FolioCompra,20),
                ANT_SIG = "S",
                TIP_DOC_E = "d",
                CVE_DOC_E = partida.FolioDevolucion,
                PARTIDA = partida.NumPartida,
                PART_E = partida.IndexPartida,
                CANT_E = partida.Cantidad
            };
            return c;
        }

        /// <summary>
        /// Builds the opposite movement to getKardex (SIGNO 1) and stores the caller's
        /// movimientoEnlazado. The starting and general average cost come from inve.COSTO_PROM,
        /// while the final average is computed from producto.CostoPromedio. FECHAELAB uses the
        /// local clock, not a server date.
        /// </summary>
        public static KardexSae7 getKardexCancelacion(AltaCompraDevolucionSae devolucion, AltaCompraDevolucionSae_Partida producto, Inve inve, int movimientoEnlazado, int numeroAlmacen)
        {
            KardexSae7 kardex = new KardexSae7()
            {
                CVE_ART = producto.Producto,
                ALMACEN = numeroAlmacen,
                NUM_MOV = producto.NumeroMovimientoKardex,
                CVE_CPTO = 5,
                FECHA_DOCU = devolucion.FechaDoc,
                TIPO_DOC = "d",
                REFER = devolucion.FolioDevolucion,
                CLAVE_CLPV = devolucion.Proveedor.Clave,
                VEND = "",
                CANT = producto.Cantidad,
                CANT_COST = 0,
                PRECIO = 0, 
                COSTO = producto.CostoDevolucion,
                AFEC_COI = null,
                CVE_OBS = producto.ClaveObservacionKardex,
                REG_SERIE = 0,
                UNI_VENTA = producto.UnidadMedida,
                E_LTPD = 0,
                EXIST_G = producto.Existencia,
                EXISTENCIA = producto.Existencia,
                TIPO_PROD = "P",
                FACTOR_CON = 1,
                FECHAELAB = DateTime.Now,
                CTLPOL = null,
                CVE_FOLIO = producto.ClaveFolioKardex.ToString(),
                SIGNO = 1,
                COSTEADO = "S",
                COSTO_PROM_INI = inve.COSTO_PROM,
                COSTO_PROM_FIN = calcularCostoPromedioCancelacion(producto),
                COSTO_PROM_GRAL = inve.COSTO_PROM,
                DESDE_INVE = "N", 
                MOV_ENLAZADO = movimientoEnlazado
            };

            return kardex;
        }
        /// <summary>
        /// Takes Existencia as the stock after the returned units come back. It removes them as
        /// CostoPromedio*(Existencia-Cantidad), adds CostoDevolucion*Cantidad and divides by
        /// Existencia. Example: CostoPromedio 9.5, Existencia 10, Cantidad 2, CostoDevolucion 12
        /// gives 9.5*8=76, then 76+24=100, then 100/10=10, which undoes the example in
        /// calcularCostoPromedio. It returns 0 under the same guard.
        /// </summary>
        private static float calcularCostoPromedioCancelacion(AltaCompraDevolucionSae_Partida producto)
        {
            float sumatoriaInicial = producto.CostoPromedio * (producto.Existencia - producto.Cantidad);
            float sumatoriaFinal = sumatoriaInicial + (producto.CostoDevolucion * producto.Cantidad);
            float costoPromedio = 0;
            float divisor = producto.Existencia;
            if (sumatoriaFinal > 0 && divisor > 0)
            {
                costoPromedio = sumatoriaFinal / divisor;
            }
            return costoPromedio;
        }
    }
}
