/*
 * Holds one purchase header as read for listing, with the same table columns as COMPC plus
 * FORMAENVIO. It has no constructor or initializers, so strings start null and numbers and dates
 * start at their defaults until a reader sets them.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// A purchase header as listed from COMPC, every column read with its typed parser.
    /// </summary>
    public class Compra
    {
        public string TIP_DOC { get; set; }
        public string CVE_DOC { get; set; }
        public string CVE_CLPV { get; set; }
        public string STATUS { get; set; }
        public string SU_REFER { get; set; }
        public DateTime FECHA_DOC { get; set; }
        public DateTime FECHA_REC { get; set; }
        public DateTime FECHA_PAG { get; set; }
        /// <summary>
        /// Not nullable here, unlike in COMPC, so a purchase with no cancellation date cannot hold
        /// null and needs some DateTime value.
        /// </summary>
        public DateTime FECHA_CANCELA { get; set; }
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
        public string ENLAZADO { get; set; }
        public string TIP_DOC_E { get; set; }
        public int NUM_MONED { get; set; }
        public float TIPCAMB { get; set; }
        /// <summary>
        /// NUM_PAGOS is a plain int here, where COMPC declares it as int?, so null cannot be
        /// stored.
        /// </summary>
        public int NUM_PAGOS { get; set; }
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
        /// <summary>
        /// COMPC has no such column, so copying a Compra into a COMPC leaves this value with
        /// nowhere to go.
        /// </summary>
        public string FORMAENVIO { get; set; }
    }
}
