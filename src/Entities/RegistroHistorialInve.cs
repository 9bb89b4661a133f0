using System;

namespace Model.Entities
{
    /// <summary>
    /// Stock, costs and last movement dates of an article, to be copied into a warehouse table.
    /// DateTime.MinValue marks an unknown date.
    /// </summary>
    public class RegistroHistorialInve
    {
        public string CVE_ART { get; set; }
        public float EXIST { get; set; }
        public float COSTO_PROM { get; set; }
        public float ULT_COSTO { get; set; }
        public DateTime FCH_ULTCOM { get; set; }
        public DateTime FCH_ULTVTA { get; set; }
    }
}
