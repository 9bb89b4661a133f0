using System;

namespace Model.Entities
{
    public class BupVistaPrevia
    {
        /// <summary>
        /// The constructor is private, so instances come only from getFrom.
        /// </summary>
        private BupVistaPrevia()
        {
            
        }

        /// <summary>
        /// En ArticulosWindow lo vas a poner en Producto.CVE_ART
        /// </summary>
        public String CVE_ART { get; set; }

        /// <summary>
        /// En ArticulosWindows lo vas a poner en Producto.DESCR
        /// </summary>
        public String DESCR { get; set; }

        /// <summary>
        /// En ArticulosWindows lo vas a poner en Producto.UNI_EMP
        /// </summary>
        public float UNI_EMP { get; set; }

        /// <summary>
        /// En ArticulosWindows lo vas a poner en Producto.LIN_PROD
        /// </summary>
        public String LIN_PROD { get; set; }

        public String DD
        {
            get
            {
                // LIN_PROD needs at least 3 characters. Example: "A1234" gives "12". Null throws
                // NullReferenceException, and a shorter string throws ArgumentOutOfRangeException.
                string result = this.LIN_PROD.Substring(1, 2);
                return result;
            }
        }

        /// <summary>
        /// En ArticulosWindows lo vas a poner en Producto.CVE_PROVCAT
        /// </summary>
        public String CVE_PROVCAT { get; set; }

        /// <summary>
        /// En ArticulosWindows lo vas a poner en Producto.CVE_PROV
        /// </summary>
        public String CVE_PROV { get; set; }

        /// <summary>
        /// En ArticulosWindows lo vas a poner en InventarioSucursales.PRECIO16
        /// </summary>
        public float Precio { get; set; }

        /// <summary>
        /// Como al principio es 0 y luego lo puede editar el usuario desde el ArticulosWindows lo iniciamos en 0
        /// </summary>
        public float Preciaso { get; set; }

        /// <summary>
        /// registro must not be null. Preciaso always starts at 0, whatever the source holds.
        /// </summary>
        public static BupVistaPrevia getFrom(RegistroReporteMultialmacen registro)
        {
            BupVistaPrevia result= new BupVistaPrevia();
            result.CVE_ART = registro.CVE_ART;
            result.DESCR = registro.DESCR;
            result.UNI_EMP = registro.UNI_EMP;
            result.LIN_PROD = registro.LIN_PROD;
            result.CVE_PROVCAT = registro.CVE_PROVCAT;
            result.CVE_PROV = registro.CVE_PROV;
            result.Precio = registro.Precio;
            result.Preciaso = 0;
            return result;
        }
    }
}
