/*
 * Holds the values of one row as public auto-properties with no logic, validation or change
 * notification, so whatever code fills or reads an instance decides every value. Nothing is
 * initialized here: strings start as null, numbers at zero and VERSION_SINC at DateTime.MinValue.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// The member list matches PAR_FACTR name for name and type for type, so one can be filled from
    /// the other by copying each property directly.
    /// </summary>
    public class PAR_FACTF
    {
        public string CVE_DOC { get; set; }
        public int NUM_PAR { get; set; }
        public string CVE_ART { get; set; }
        /// <summary>
        /// All fractional amounts in this class are float, so they keep roughly seven significant
        /// digits, and sums built from them can pick up small rounding errors.
        /// </summary>
        public float CANT { get; set; }
        public float PXS { get; set; }
        public float PREC { get; set; }
        public float COST { get; set; }
        public float IMPU1 { get; set; }
        public float IMPU2 { get; set; }
        public float IMPU3 { get; set; }
        public float IMPU4 { get; set; }
        public int IMP1APLA { get; set; }
        public int IMP2APLA { get; set; }
        public int IMP3APLA { get; set; }
        public int IMP4APLA { get; set; }
        public float TOTIMP1 { get; set; }
        public float TOTIMP2 { get; set; }
        public float TOTIMP3 { get; set; }
        public float TOTIMP4 { get; set; }
        public float DESC1 { get; set; }
        public float DESC2 { get; set; }
        public float DESC3 { get; set; }
        public float COMI { get; set; }
        public float APAR { get; set; }
        public string ACT_INV { get; set; }
        public int NUM_ALM { get; set; }
        public string POLIT_APLI { get; set; }
        public float TIP_CAM { get; set; }
        public string UNI_VENTA { get; set; }
        public string TIPO_PROD { get; set; }
        public int CVE_OBS { get; set; }
        public int REG_SERIE { get; set; }
        public int E_LTPD { get; set; }
        public string TIPO_ELEM { get; set; }
        public int NUM_MOV { get; set; }
        public float TOT_PARTIDA { get; set; }
        public string IMPRIMIR { get; set; }
        public string MAN_IEPS { get; set; }
        public int APL_MAN_IMP { get; set; }
        public float CUOTA_IEPS { get; set; }
        public string APL_MAN_IEPS { get; set; }
        public float MTO_PORC { get; set; }
        public float MTO_CUOTA { get; set; }
        public int CVE_ESQ { get; set; }
        public string DESCR_ART { get; set; }
        public string UUID { get; set; }
        public DateTime VERSION_SINC { get; set; }
    }
}
