/*
 * Plain data holder with auto-properties only; Vigencia and Vigencia2 are strings, not dates, so
 * any parsing or comparison of them is left to the code that uses the class.
 */
using System;

namespace Model.Entities
{
    public class PoliticaDeDescuento
    {
        public int Folio { get; set; }
        public DateTime Fecha { get; set; }
        public string Ingresa { get; set; }
        public string Autoriza { get; set; }
        public string Vigencia { get; set; }
        public string Vigencia2 { get; set; }
        public string Filtro { get; set; }
        public bool Estatus { get; set; }
        public string Tipo_venta { get; set; }
        public float Margen { get; set; }
        public string Tipo_filtro { get; set; }
    }
}
