/*
 * Builds the records for registering a purchase: the header (COMPC), and for each item a purchase
 * line (PAR_COMPC) and an incoming kardex movement. It also builds a DOCTOSIGC pair that links
 * each purchase line with its order ("o") line, and a blank payment header template. For
 * cancelling a purchase it builds an outgoing kardex movement with its own average-cost formula,
 * plus a stock snapshot built the same way as in the return factory. All methods are static
 * mappings from caller-supplied values and do not touch storage.
 */
using Model.Entities;
using Model.Helpers;
using System;

namespace Model.Services
{
    public class FactoryCompraServices
    {
        /// <summary>
        /// Sets only the header fields listed here; every other COMPC property keeps whatever value
        /// the type gives it. FOLIO is parsed from the trimmed Folio and throws when that is not an
        /// int. Only tax totals 1 and 4 are filled.
        /// </summary>
        public static COMPC getCompC(AltaCompraSae compraSae, int numeroAlmacen)
        {
            COMPC compc = new COMPC()
            {
                CVE_DOC = compraSae.Folio,
                CVE_CLPV = compraSae.ClaveProveedor,
                SU_REFER = compraSae.ReferenciaProveedor,
                FECHA_DOC = compraSae.FechaDoc,
                FECHA_REC = compraSae.FechaRec,
                FECHA_PAG = compraSae.FechaPag,
                CAN_TOT = compraSae.Subtotal,
                IMP_TOT1 = compraSae.TotalIeps,
                IMP_TOT4 = compraSae.TotalIva,
                DES_TOT = compraSae.TotalDescuento,
                OBS_COND = compraSae.EntregaA,
                FOLIO = Convert.ToInt32(compraSae.Folio.Trim()),
                DES_TOT_PORC = compraSae.DescuentoSugerido,
                IMPORTE = compraSae.Importe,
                DOC_ANT = compraSae.NumeroOrden,
                NUM_ALMA = numeroAlmacen
            };
            return compc;
        }
        /// <summary>
        /// Maps one purchase line. ACT_INV is always "S" here, whatever TipoProducto is. CVE_OBS
        /// comes from ClaveObservacionKardex, and the rates and apply flags are copied from impu.
        /// </summary>
        public static PAR_COMPC getParCompc(AltaCompraSae_Partida partida, IMPU impu,int numeroAlmacen)
        {
            PAR_COMPC parCompc = new PAR_COMPC
            {
                CVE_DOC = partida.FolioCompra,
                NUM_PAR = partida.IndexPartida,
                CVE_ART = partida.Producto,
                CANT = partida.Cantidad,
                PXR = partida.Cantidad,
                PREC = partida.PrecioUnitario,
                COST = partida.CostoPorUnidad,
                IMPU1 = impu.IMPUESTO1,
                IMPU2 = impu.IMPUESTO2,
                IMPU3 = impu.IMPUESTO3,
                IMPU4 = impu.IMPUESTO4,
                IMP1APLA = impu.IMP1APLICA,
                IMP2APLA = impu.IMP2APLICA,
                IMP3APLA = impu.IMP3APLICA,
                IMP4APLA = impu.IMP4APLICA,
                TOTIMP1 = partida.TotalIeps,
                TOTIMP2 = 0,
                TOTIMP3 = 0,
                TOTIMP4 = partida.TotalIva,
                DESCU = partida.Descuento,
                ACT_INV = "S",
                TIP_CAM = 1,
                UNI_VENTA = partida.UnidadMedida,
                TIPO_ELEM = "N",
                TIPO_PROD = partida.TipoProducto,
                CVE_OBS = partida.ClaveObservacionKardex,
                E_LTPD = 0,
                REG_SERIE = 0,
                FACTCONV = 1,
                COST_DEV = partida.CostoDevolucion,
                NUM_ALM = numeroAlmacen,
                MINDIRECTO = 0,
                NUM_MOV = partida.NumeroMovimientoKardex,
                TOT_PARTIDA = partida.TotalPartida,
                MAN_IEPS = "N",
                APL_MAN_IMP = null,
                CUOTA_IEPS = null,
                APL_MAN_IEPS = null,
                MTO_PORC = null,
                MTO_CUOTA = null,
                CVE_ESQ = partida.Esquema
            };
            return parCompc;
        }
        /// <summary>
        /// Builds the incoming movement (SIGNO 1). Existence is recorded as NuevaExistencia, while
        /// the average-cost helper uses Existencia as the stock before the purchase. UNI_VENTA is
        /// fixed to "pz" regardless of the line's unit, and the entry cost is taken from
        /// CostoDevolucion.
        /// </summary>
        public static KardexSae7 getKardex(AltaCompraSae compra, AltaCompraSae_Partida producto, int numeroAlmacen)
        {
            KardexSae7 kardex = new KardexSae7()
            {
                CVE_ART = producto.Producto,
                ALMACEN = numeroAlmacen,
                NUM_MOV = producto.NumeroMovimientoKardex,
                CVE_CPTO = 1,
                FECHA_DOCU = compra.FechaDoc,
                TIPO_DOC = "c",
                REFER = compra.Folio,
                CLAVE_CLPV = compra.Proveedor.Clave,
                VEND = "",
                CANT = producto.Cantidad,
                CANT_COST = 0,
                PRECIO = 0,
                COSTO = producto.CostoDevolucion,
                AFEC_COI = null,
                CVE_OBS = producto.ClaveObservacionKardex,
                REG_SERIE = 0,
                UNI_VENTA = "pz",
                E_LTPD = 0,
                EXIST_G = producto.NuevaExistencia,
                EXISTENCIA = producto.NuevaExistencia,
                TIPO_PROD = "P",
                FACTOR_CON = 1,
                FECHAELAB = DateTime.Now,
                CTLPOL = null,
                CVE_FOLIO = producto.ClaveFolioKardex.ToString(),
                SIGNO = 1,
                COSTEADO = "S",
                COSTO_PROM_INI = producto.CostoPromedio,
                COSTO_PROM_FIN = calcularCostoPromedio(producto),
                COSTO_PROM_GRAL = producto.CostoPromedio,
                DESDE_INVE = "N",
                MOV_ENLAZADO = 0
            };
            return kardex;
        }
        /// <summary>
        /// Computes a weighted average after receiving the goods: (CostoPromedio*Existencia +
        /// CostoDevolucion*Cantidad)/(Existencia+Cantidad). Example: 10*8=80, plus 15*2=30, gives
        /// 110, and 110/10=11. It returns 0 when the total value or the total units are zero or
        /// negative.
        /// </summary>
        private static float calcularCostoPromedio(AltaCompraSae_Partida producto)
        {
            float sumatoriaInicial = producto.CostoPromedio * producto.Existencia;
            float sumatoriaFinal = sumatoriaInicial + (producto.CostoDevolucion * producto.Cantidad);
            float costoPromedio = 0;
            float divisor = producto.Existencia + producto.Cantidad;
            if (sumatoriaFinal > 0 && divisor > 0)
            {
                costoPromedio = sumatoriaFinal / divisor;
            }
            return costoPromedio;
        }
        /// <summary>
        /// Returns the same blank payment header template as the return factory, with empty keys, a
        /// zero amount and all dates set to the current local time.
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
        /// Builds the purchase-side link row: "c" points back ("A") to order "o". The order folio
        /// is formatted with width 20 and the purchase folio is stored raw; PARTIDA is the purchase
        /// line and PART_E the order line.
        /// </summary>
        public static DOCTOSIGC getInstanceTipoC(AltaCompraSae_Partida partida)
        {
            DOCTOSIGC c = new DOCTOSIGC()
            {
                TIP_DOC = "c",
                CVE_DOC = partida.FolioCompra,
                ANT_SIG = "A",
                TIP_DOC_E = "o",
                CVE_DOC_E = MyHelpers.setFormatClaveSae(partida.FolioOrden, 20),
                PARTIDA = partida.IndexPartida,
                PART_E = partida.NumPartida,
                CANT_E = partida.Cantidad
            };
            return c;
        }
        /// <summary>
        /// Builds the mirror of getInstanceTipoC: order "o" points forward ("S") to purchase "c",
        /// with the folio formatting and line numbers swapped.
        /// </summary>
        public static DOCTOSIGC getInstanceTipoO(AltaCompraSae_Partida partida)
        {
            DOCTOSIGC o = new DOCTOSIGC()
            {
                TIP_DOC = "o",
                CVE_DOC = MyHelpers.setFormatClaveSae(partida.FolioOrden, 20),
                ANT_SIG = "S",
                TIP_DOC_E = "c",
                CVE_DOC_E = partida.FolioCompra,
                PARTIDA = partida.NumPartida,
                PART_E = partida.IndexPartida,
                CANT_E = partida.Cantidad
            };
            return o;
        }

        /// <summary>
        /// Builds the outgoing cancellation movement (SIGNO -1). Unlike the other kardex builders
        /// it records the unit price in PRECIO. It reads Observacion.Clave, so a null Observacion
        /// throws, and it takes the linked movement number from the caller.
        /// </summary>
        public static KardexSae7 getKardexCancelacion(AltaCompraSae compra, AltaCompraSae_Partida producto, Inve inve, int movimientoEnlazado, int numeroAlmacen)
        {
            KardexSae7 kardex = new KardexSae7()
            {
                CVE_ART = producto.Producto,
                ALMACEN = numeroAlmacen,
                NUM_MOV = producto.NumeroMovimientoKardex,
                CVE_CPTO = 57,//CANCELACION DE COMPRA
                FECHA_DOCU = compra.FechaDoc,
                TIPO_DOC = "c",
                REFER = compra.Folio,
                CLAVE_CLPV = compra.Proveedor.Clave,
                VEND = "",
                CANT = producto.Cantidad,
                CANT_COST = 0,
                PRECIO = producto.PrecioUnitario,
                COSTO = producto.CostoDevolucion,
                AFEC_COI = null,
                CVE_OBS = producto.Observacion.Clave,
                REG_SERIE = 0,
                UNI_VENTA = "pz",
                E_LTPD = 0,
                EXIST_G = producto.Existencia,
                EXISTENCIA = producto.Existencia,
                TIPO_PROD = "P",
                FACTOR_CON = 1,
                FECHAELAB = DateTime.Now,
                CTLPOL = null,
                CVE_FOLIO = producto.ClaveFolioKardex.ToString(),
                SIGNO = -1,
                COSTEADO = "S",
                COSTO_PROM_INI = inve.COSTO_PROM,
                COSTO_PROM_FIN = calcularCostoPromedio(inve, producto),
                COSTO_PROM_GRAL = inve.COSTO_PROM,
                DESDE_INVE = "N",
                MOV_ENLAZADO = movimientoEnlazado
            };
            return kardex;
        }
        /// <summary>
        /// Chosen over the other overload when an Inve is passed. It starts from
        /// inve.COSTO_PROM*(inve.EXIST+Cantidad), subtracts the purchase cost
        /// CostoDevolucion*Cantidad, and divides by producto.Existencia. Example: 11*(8+2)=110,
        /// minus 15*2=30, gives 80, and 80/8=10, undoing the example in the first overload when
        /// both existence figures are 8.
        /// </summary>
        private static float calcularCostoPromedio(Inve inve ,AltaCompraSae_Partida producto)
        {
            float sumatoriaInicial = inve.COSTO_PROM * (inve.EXIST + producto.Cantidad);
            float sumatoriaFinal = sumatoriaInicial - (producto.CostoDevolucion * producto.Cantidad);
            float costoPromedio = 0;
            float divisor = producto.Existencia;
            if (sumatoriaFinal > 0 && divisor > 0)
            {
                costoPromedio = sumatoriaFinal / divisor;
            }
            return costoPromedio;
        }
        /// <summary>
        /// Produces the same snapshot as the return factory: a failed TryParse leaves
        /// DateTime.MinValue, and only the last-purchase date is reset to now.
        /// </summary>
        public static RegistroHistorialInve getInveHistorial(Inve inve)
        {
            RegistroHistorialInve registroHistorialInve = new RegistroHistorialInve();
            DateTime fechaUltimaCompra = DateTime.Now;
            DateTime fechaUltimaVenta = DateTime.Now;
            DateTime.TryParse(inve.FCH_ULTCOM, out fechaUltimaCompra);
            DateTime.TryParse(inve.FCH_ULTVTA, out fechaUltimaVenta);
            Console.WriteLine("VENTA: " + fechaUltimaVenta.ToString());
            Console.WriteLine("COMPRA: " + fechaUltimaCompra.ToString());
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
    }
}
