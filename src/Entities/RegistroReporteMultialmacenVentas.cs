/*
 * Adds cost, unit, tax scheme and account columns to the base stock row. It spreads four
 * warehouses across numbered properties instead of a collection, so supporting another warehouse
 * means adding EXIST, FCH_ULTCOM and FCH_ULTVTA properties with a new suffix.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// Stock report row plus the stock and last purchase/sale dates of each of the four warehouses.
    /// </summary>
    public class RegistroReporteMultialmacenVentas : RegistroReporteMultialmacen
    {
        public string CVE_PRODSERV { get; set; }
        public float ULT_COSTO { get; set; }
        public float COSTO_PROM { get; set; }
        public string UNI_MED { get; set; }
        public int CVE_ESQIMPU { get; set; }
        public string Comprador { get; set; }
        public string CUENT_CONT { get; set; }
        /// <summary>
        /// This unsuffixed FCH_ULTCOM is separate from the numbered per-warehouse dates, and every
        /// unset date stays DateTime.MinValue.
        /// </summary>
        public DateTime FCH_ULTCOM { get; set; }
        public float EXIST01 { get; set; }
        public DateTime FCH_ULTCOM01 { get; set; }
        public DateTime FCH_ULTVTA01 { get; set; }
        public float EXIST02 { get; set; }
        public DateTime FCH_ULTCOM02 { get; set; }
        public DateTime FCH_ULTVTA02 { get; set; }
        public float EXIST03 { get; set; }
        public DateTime FCH_ULTCOM03 { get; set; }
        public DateTime FCH_ULTVTA03 { get; set; }
        public float EXIST04 { get; set; }
        public DateTime FCH_ULTCOM04 { get; set; }
        public DateTime FCH_ULTVTA04 { get; set; }
    }
}
