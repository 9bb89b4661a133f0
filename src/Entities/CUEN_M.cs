using System;

namespace Model.Entities
{
    /// <summary>
    /// Customer account movement header (SAE table CUEN_M), the receivables side of PAGA_M. It
    /// has no constructor: the invoice and return factories fill every column that is saved.
    /// </summary>
    public class CUEN_M
    {
        public String CVE_CLIE { get; set; }
        public String REFER { get; set; }
        public int NUM_CPTO { get; set; }
        public int NUM_CARGO { get; set; }
        public int CVE_OBS { get; set; }
        public String NO_FACTURA { get; set; }
        public String DOCTO { get; set; }
        public float IMPORTE { get; set; }
        public DateTime FECHA_APLI { get; set; }
        public DateTime FECHA_VENC { get; set; }
        public String AFEC_COI { get; set; }
        public String STRCVEVEND { get; set; }
        public int NUM_MONED { get; set; }
        public float TCAMBIO { get; set; }
        public float IMPMON_EXT { get; set; }
        public DateTime FECHAELAB { get; set; }
        public int? CTLPOL { get; set; }
        public String CVE_FOLIO { get; set; }
        public String TIPO_MOV { get; set; }
        public int? CVE_BITA { get; set; }
        public int SIGNO { get; set; }
        public int? CVE_AUT { get; set; }
        public int USUARIO { get; set; }
        public String ENTREGADA { get; set; }
        public DateTime FECHA_ENTREGA { get; set; }
        public String STATUS { get; set; }
        public String REF_SIST { get; set; }
        public String UUID { get; set; }
        public DateTime? VERSION_SINC { get; set; }
    }
}
