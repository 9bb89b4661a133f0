using System;

namespace Model.Entities
{
    /// <summary>
    /// One line of the daily report of registered products: the history entry (folio, product
    /// key, user, moment) with the registration record of inve_altas that has that folio and key.
    /// </summary>
    public class ReporteAltaProducto
    {
        public string Folio { get; set; } = "";
        public string Clave { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Linea { get; set; } = "";
        public string Proveedor { get; set; } = "";
        public float Precio1 { get; set; }
        public string Usuario { get; set; } = "";
        public DateTime Fecha { get; set; }
    }
}
