/*
 * Holds one CUEN_DET row as settable properties, with a constructor that fills the columns the
 * repository sends as they are. Text columns there start empty and the three dates start at
 * DateTime.Now, each read on its own. Numeric columns the constructor skips, such as ID_MOV,
 * IMPORTE and SIGNO, start at 0.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// Customer account payment/credit detail row (SAE table CUEN_DET), the receivables side of
    /// PAGA_DET. The columns the repository sends as they are start with a value, so an insert
    /// built by the return factory sends no nulls; the optional ones start null.
    /// </summary>
    public class CUEN_DET
    {
        public CUEN_DET()
        {
            this.CVE_CLIE = "";
            this.REFER = "";
            this.NO_FACTURA = "";
            this.DOCTO = "";
            this.FECHA_APLI = DateTime.Now;
            this.FECHA_VENC = DateTime.Now;
            this.AFEC_COI = "";
            this.STRCVEVEND = "";
            this.FECHAELAB = DateTime.Now;
            // CTLPOL, CVE_BITA and CVE_AUT are nullable, so without these assignments they would
            // start null; setting them to 0 makes a new row send a number instead.
            this.CTLPOL = 0;
            this.CVE_BITA = 0;
            this.TIPO_MOV = "";
            this.CVE_AUT = 0;
            this.OPERACIONPL = 0;
            this.REF_SIST = "";
        }

        public String CVE_CLIE { get; set; }
        public String REFER { get; set; }
        public int ID_MOV { get; set; }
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
        /// <summary>
        /// CVE_FOLIO is the one text column before NO_PARTIDA that the constructor leaves null.
        /// </summary>
        public String CVE_FOLIO { get; set; }
        public String TIPO_MOV { get; set; }
        public int? CVE_BITA { get; set; }
        public int SIGNO { get; set; }
        public int? CVE_AUT { get; set; }
        public int USUARIO { get; set; }
        public int OPERACIONPL { get; set; }
        public String REF_SIST { get; set; }
        /// <summary>
        /// NO_PARTIDA is an int and starts at 0, while every column declared after it starts null.
        /// </summary>
        public int NO_PARTIDA { get; set; }
        public String REFBANCO_ORIGEN { get; set; }
        public String REFBANCO_DEST { get; set; }
        public String NUMCTAPAGO_ORIGEN { get; set; }
        public String NUMCTAPAGO_DESTINO { get; set; }
        public String NUMCHEQUE { get; set; }
        public String BENEFICIARIO { get; set; }
        public String UUID { get; set; }
        public DateTime? VERSION_SINC { get; set; }
        public int? ID_OPERACION { get; set; }
        public String CVE_DOC_COMPPAGO { get; set; }
    }
}
