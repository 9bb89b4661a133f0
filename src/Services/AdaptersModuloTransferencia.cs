/*
 * Static mappers that copy one document line, of type PAR_FACTR, PAR_FACTF or PAR_COMPC, into a
 * new product row stamped with the caller's numeroSucursal. The two PAR_FACT overloads yield a
 * DiaSalida_Producto and the PAR_COMPC overload yields a DiaEntrada_Producto. All three copy the
 * same fields, and they share no state and need no call order.
 */
using Model.Entities;

namespace Model.Services
{
    public class AdaptersModuloTransferencia
    {
        /// <summary>
        /// The overload is picked by the static type of partida, and a null partida throws
        /// NullReferenceException on the first field read. Some fields are renamed on the way:
        /// DESCR_ART becomes DESCR, UNI_VENTA becomes UNI_MED and CVE_ESQ becomes CVE_ESQIMPU.
        /// </summary>
        public static DiaSalida_Producto createProducto(PAR_FACTR partida, string numeroSucursal)
        {
            DiaSalida_Producto diaSalidaProducto = new DiaSalida_Producto();
            diaSalidaProducto.Id = 0; //valor inicial
            diaSalidaProducto.NumeroSucursal = numeroSucursal;
            diaSalidaProducto.NumeroAlmacen = partida.NUM_ALM;
            diaSalidaProducto.CVE_ART = partida.CVE_ART;
            diaSalidaProducto.DESCR = partida.DESCR_ART;
            diaSalidaProducto.UNI_MED = partida.UNI_VENTA;
            diaSalidaProducto.CVE_ESQIMPU = partida.CVE_ESQ;
            diaSalidaProducto.CANT = partida.CANT;
            diaSalidaProducto.EXIST = 0; //valor inicial
            return diaSalidaProducto;
        }

        /// <summary>
        /// Uses the same field mapping as the PAR_FACTR overload, so a change to one mapping has to
        /// be repeated in the other.
        /// </summary>
        public static DiaSalida_Producto createProducto(PAR_FACTF partida, string numeroSucursal)
        {
            DiaSalida_Producto diaSalidaProducto = new DiaSalida_Producto();
            diaSalidaProducto.Id = 0; //valor inicial
            diaSalidaProducto.NumeroSucursal = numeroSucursal;
            diaSalidaProducto.NumeroAlmacen = partida.NUM_ALM;
            diaSalidaProducto.CVE_ART = partida.CVE_ART;
            diaSalidaProducto.DESCR = partida.DESCR_ART;
            diaSalidaProducto.UNI_MED = partida.UNI_VENTA;
            diaSalidaProducto.CVE_ESQIMPU = partida.CVE_ESQ;
            diaSalidaProducto.CANT = partida.CANT;
            diaSalidaProducto.EXIST = 0; //valor inicial
            return diaSalidaProducto;
        }

        /// <summary>
        /// Builds a DiaEntrada_Producto rather than a DiaSalida_Producto, with the same field
        /// mapping as the two overloads above.
        /// </summary>
        public static DiaEntrada_Producto createProducto(PAR_COMPC partida, string numeroSucursal)
        {
            DiaEntrada_Producto diaEntradaProducto = new DiaEntrada_Producto();
            diaEntradaProducto.Id = 0; //valor inicial
            diaEntradaProducto.NumeroSucursal = numeroSucursal;
            diaEntradaProducto.NumeroAlmacen = partida.NUM_ALM;
            diaEntradaProducto.CVE_ART = partida.CVE_ART;
            diaEntradaProducto.DESCR = partida.DESCR_ART;
            diaEntradaProducto.UNI_MED = partida.UNI_VENTA;
            diaEntradaProducto.CVE_ESQIMPU = partida.CVE_ESQ;
            diaEntradaProducto.CANT = partida.CANT;
            diaEntradaProducto.EXIST = 0; //valor inicial
            return diaEntradaProducto;
        }

    }
}
