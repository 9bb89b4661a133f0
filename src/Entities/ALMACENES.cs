/*
 * Plain data carrier for one ALMACENES record: every member is an auto-property with no
 * validation, so nulls and any numbers pass through as set; LAT and LON are single-precision
 * floats and VERSION_SINC is a DateTime.
 */
using System;
namespace Model.Entities
{
    public  class ALMACENES
    {
        public int CVE_ALM { get; set; }
        public string DESCR { get; set; }
        public string DIRECCION { get; set; }
        public string ENCARGADO { get; set; }
        public string TELEFONO { get; set; }
        public int LISTA_PREC { get; set; }
        public string CUEN_CONT { get; set; }
        public int CVE_MENT { get; set; }
        public int CVE_MSAL { get; set; }
        public string STATUS { get; set; }
        public float LAT { get; set; }
        public float LON { get; set; }
        public string UUID { get; set; }
        public DateTime VERSION_SINC { get; set; }
    }
}
