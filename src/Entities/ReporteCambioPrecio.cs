using System;

namespace Model.Entities
{
    /// <summary>
    /// One line of the daily report of price changes: the history entry (folio, product key,
    /// user, moment) with the ProductosCambioPrecio row that has that folio and key.
    /// </summary>
    public class ReporteCambioPrecio
    {
        public string Folio { get; set; } = "";
        public string Clave { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public float Precio1 { get; set; }
        public float NuevoPrecio1 { get; set; }
        public float Precio3 { get; set; }
        public float NuevoPrecio3 { get; set; }
        public string Usuario { get; set; } = "";
        public DateTime Fecha { get; set; }
    }
}
