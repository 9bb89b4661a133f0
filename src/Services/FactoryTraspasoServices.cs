/*
 * Builds inventory movement (KardexSae7) records for the lines of a warehouse transfer: an
 * outgoing record, a record that reverses an outgoing one, and an incoming record. Each public
 * builder first writes the opposite warehouse into the line's NumeroAlmacenApuntado, then calls
 * the shared getKardex, and finally sets the sign and any overrides. getKardex copies line and
 * transfer data and sets all three average costs to the line's unit cost. The builders change the
 * transfer and line objects they receive, so callers see those changes afterwards.
 */
using Model.Entities;
using Model.Helpers;
using System;

namespace Model.Services
{
    /// <summary>
    /// Holds only static builders and keeps no state between calls.
    /// </summary>
    public class FactoryTraspasoServices
    {
        public static KardexSae7 getKardexSalida(AltaTraspasoSae traspaso, AltaTraspasoSae_Partida partida, float existenciaActual, int ultimoMovimientoKardex, int ultimoFolioKardex)
        {
            // The outgoing record points at the destination warehouse. getKardex copies this value
            // into VEND, so it must be set before that call.
            partida.NumeroAlmacenApuntado = traspaso.NumeroAlmacenDestino;
            KardexSae7 kardex = getKardex(traspaso, partida, existenciaActual, ultimoMovimientoKardex, ultimoFolioKardex);
            kardex.SIGNO = -1;
            return kardex;
        }
        public static KardexSae7 getKardexCancelSalida(AltaTraspasoSae traspaso, AltaTraspasoSae_Partida partida, float existenciaActual, int ultimoMovimientoKardex, int ultimoFolioKardex)
        {
            partida.NumeroAlmacenApuntado = traspaso.NumeroAlmacenDestino;
            // Overwrites the transfer's date with the current time before building, so the
            // reversing record is dated now and the caller's transfer keeps that new date.
            traspaso.Fecha = DateTime.Now;
            KardexSae7 kardex = getKardex(traspaso, partida, existenciaActual, ultimoMovimientoKardex, ultimoFolioKardex);
            // Concept 7 replaces the transfer's concept number that getKardex copied. The sign
            // becomes 1, so the reversal adds the stock back.
            kardex.CVE_CPTO = 7;
            kardex.SIGNO = 1;
            return kardex;
        }
        
        public static KardexSae7 getKardexEntrada(AltaTraspasoSae traspaso, AltaTraspasoSae_Partida partida, Inve inveActual, int ultimoMovimientoKardex, int ultimoFolioKardex)
        { 
            // The incoming record points back at the origin warehouse. The stock and the average
            // costs come from the product's current Inve row rather than from the line.
            partida.NumeroAlmacenApuntado = traspaso.NumeroAlmacen;
            KardexSae7 kardex = getKardex(traspaso, partida,inveActual.EXIST, ultimoMovimientoKardex, ultimoFolioKardex);
            kardex.COSTO_PROM_INI = inveActual.COSTO_PROM;
            kardex.COSTO_PROM_FIN = calcularCostoPromedio(inveActual, partida);
            kardex.COSTO_PROM_GRAL = inveActual.COSTO_PROM;
            kardex.SIGNO = 1;
            return kardex;
        }

        private static float calcularCostoPromedio(Inve inveActual, AltaTraspasoSae_Partida partida)
        {
            // Weights the old average over the stock before this line, adds the line's cost times
            // its quantity, and divides by the current stock, so EXIST must already include the
            // incoming quantity. Example: EXIST 10, Cantidad 4, COSTO_PROM 5 and CostoPorUnidad 8
            // give 5*6 + 8*4 = 62, and 62 / 10 = 6.2.
            float resColUno = inveActual.COSTO_PROM * (inveActual.EXIST - partida.Cantidad) + partida.CostoPorUnidad * partida.Cantidad;
            float costoPromedio = 0;
            // A zero or negative numerator or stock returns 0 instead of dividing.
            if (resColUno > 0 && inveActual.EXIST > 0)
            {
                costoPromedio = resColUno / inveActual.EXIST;
            }
            return costoPromedio;
        }

        private static KardexSae7 getKardex(AltaTraspasoSae traspaso, AltaTraspasoSae_Partida partida,float existenciaActual, int ultimoMovimientoKardex, int ultimoFolioKardex)
        {
            KardexSae7 kardex = new KardexSae7();
            kardex.CVE_ART = partida.Producto;
            // ALMACEN is the line's own warehouse, while VEND carries the other warehouse that the
            // public builders set.
            kardex.ALMACEN = partida.NumeroAlmacen;           
            kardex.NUM_MOV = ultimoMovimientoKardex;
            kardex.CVE_CPTO = traspaso.Numero;
            kardex.FECHA_DOCU = traspaso.Fecha;
            kardex.TIPO_DOC = "M";
            kardex.REFER = traspaso.FolioDocumento.Trim();
            kardex.CLAVE_CLPV = "0";
            kardex.VEND = partida.NumeroAlmacenApuntado.ToString();
            kardex.CANT = partida.Cantidad;
            kardex.CANT_COST = 0;
            kardex.PRECIO = 0;
            kardex.COSTO = partida.CostoPorUnidad;
            kardex.AFEC_COI = null;
            kardex.CVE_OBS = 0;
            kardex.REG_SERIE = 0;
            kardex.UNI_VENTA = partida.UnidadMedida;
            kardex.E_LTPD = 0;
            kardex.EXISTENCIA = existenciaActual;
            kardex.EXIST_G = existenciaActual;
            kardex.TIPO_PROD = partida.TipoProducto;
            kardex.FACTOR_CON = 1;
            kardex.FECHAELAB = DateTime.Now;
            kardex.CTLPOL = null;
            kardex.CVE_FOLIO = ultimoFolioKardex.ToString();
            kardex.COSTEADO = "S";
            kardex.COSTO_PROM_INI = partida.CostoPorUnidad;
            kardex.COSTO_PROM_FIN = partida.CostoPorUnidad;
            kardex.COSTO_PROM_GRAL = partida.CostoPorUnidad;
            kardex.DESDE_INVE = "S";
            kardex.MOV_ENLAZADO = 0;
            return kardex;
        }
    }
}
