/*
 * Returns fixed relative FTP folder paths, one for each document type. All of them sit under
 * "Transferencia/", and cancellation folders sit under "Transferencia/Cancelacion/".
 */
using System;

namespace Model.Services
{
    public class PathsFtp
    {
        /// <summary>
        /// Every path returned by this class ends with a slash.
        /// </summary>
        public static String getPathOrdenCompraService()
        {
            String path = "Transferencia/COMPO/";
            return path;
        }
        public static String getPathOrdenCompraCancelacionService()
        {
            String path = "Transferencia/Cancelacion/COMPO/";
            return path;
        }
        public static String getPathCompraService()
        {
            String path = "Transferencia/COMPC/";
            return path;
        }
        public static String getPathCompraCancelacionService()
        {
            String path = "Transferencia/Cancelacion/COMPC/";
            return path;
        }
        public static String getPathCompraDevolucionService()
        {
            String path = "Transferencia/COMPD/";
            return path;
        }
        public static String getPathRemisionService()
        {
            String path = "Transferencia/FACTR/";
            return path;
        }
        public static String getPathFacturaService()
        {
            String path = "Transferencia/FACTF/";
            return path;
        }
        public static String getPathFacturaCancelacionService()
        {
            String path = "Transferencia/Cancelacion/FACTF/";
            return path;
        }
        public static String getPathFacturaDevolucionService(String numeroSucursal)
        {
            String path = "Transferencia/FACTD/";
            return path;
        }
    }
}
