/*
 * Holds one document record as plain upper-case properties with no logic of their own. The
 * constructor gives every property a starting value, so a new instance can be filled in field by
 * field.
 */
using System;


namespace Model.Entities
{
    public class COMPO
    {
        public COMPO()
        {
            ESTATUS = "";
            NOMBRE_PROV = "";
            CVE_DOC = "";
            DES_TOT = 0;
            DES_FIN = 0;
            IMPORTE = 0;
            CAN_TOT = 0;
            TIP_DOC = "o";
            CVE_CLPV = "";
            STATUS = "E";
            SU_REFER = "";
            // Each DateTime.Now is read separately, so FECHA_DOC, FECHA_REC, FECHA_PAG and
            // FECHAELAB can differ by the ticks between reads.
            FECHA_DOC = DateTime.Now;
            FECHA_REC = DateTime.Now;
            FECHA_PAG = DateTime.Now;
            // FECHA_CANCELA and NUM_PAGOS are nullable and start as null, unlike the other dates
            // and numbers, which always hold a value.
            FECHA_CANCELA = null;
            IMP_TOT1 = 0;
            IMP_TOT2 = 0;
            IMP_TOT3 = 0;
            IMP_TOT4 = 0;
            TOT_IND = 0;
            OBS_COND = "";
            CVE_OBS = 0;
            NUM_ALMA = 1;
            ACT_CXP = "S";
            ACT_COI = "N";
            ENLAZADO = "O";
            TIP_DOC_E = "O";
            NUM_MONED = 1;
            // NUM_MONED and TIPCAMB both start at 1, not 0, so an untouched record carries 1 in
            // each.
            TIPCAMB = 1;
            NUM_PAGOS = null;
            FECHAELAB = DateTime.Now;
            SERIE = "";
            FOLIO = 0;
            CTLPOL = 0;
            ESCFD = "N";
            CONTADO = "N";
            BLOQ = "N";
            DES_FIN_PORC = 0;
            DES_TOT_PORC = 0;
            TIP_DOC_ANT = "";
            DOC_ANT = "";
            // TIP_DOC_SIG, DOC_SIG and FORMAENVIO start as null while the other strings start
            // empty, so code that reads them has to handle null.
            TIP_DOC_SIG = null;
            DOC_SIG = null;
            FORMAENVIO = null;
        }

        /// <summary>
        /// TIP_DOC starts as lower-case "o" while TIP_DOC_E starts as upper-case "O"; plain string
        /// comparisons on them are case-sensitive.
        /// </summary>
        public string TIP_DOC { get; set; }
        public string CVE_DOC { get; set; }
        public string CVE_CLPV { get; set; }
        public string STATUS { get; set; }
        public string SU_REFER { get; set; }
        public DateTime FECHA_DOC { get; set; }
        public DateTime FECHA_REC { get; set; }
        public DateTime FECHA_PAG { get; set; }
        public DateTime? FECHA_CANCELA { get; set; }
        public float CAN_TOT { get; set; }
        public float IMP_TOT1 { get; set; }
        public float IMP_TOT2 { get; set; }
        public float IMP_TOT3 { get; set; }
        public float IMP_TOT4 { get; set; }
        public float DES_TOT { get; set; }
        public float DES_FIN { get; set; }
        public float TOT_IND { get; set; }
        public string OBS_COND { get; set; }
        public int CVE_OBS { get; set; }
        public int NUM_ALMA { get; set; }
        public string ACT_CXP { get; set; }
        public string ACT_COI { get; set; }
        public int NUM_MONED { get; set; }
        public float TIPCAMB { get; set; }
        public string ENLAZADO { get; set; }
        public string TIP_DOC_E { get; set; }
        public int? NUM_PAGOS { get; set; }
        public DateTime FECHAELAB { get; set; }
        public string SERIE { get; set; }
        public int FOLIO { get; set; }
        public int CTLPOL { get; set; }
        public string ESCFD { get; set; }
        public string CONTADO { get; set; }
        public string BLOQ { get; set; }
        public float DES_FIN_PORC { get; set; }
        public float DES_TOT_PORC { get; set; }
        public float IMPORTE { get; set; }
        public string TIP_DOC_ANT { get; set; }
        public string DOC_ANT { get; set; }
        public string TIP_DOC_SIG { get; set; }
        public string DOC_SIG { get; set; }
        public string FORMAENVIO { get; set; }

        public string ESTATUS{get;set;}
        public string NOMBRE_PROV {get;set;}

    }
}
