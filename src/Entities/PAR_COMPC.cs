/*
 * Holds one document line (article, quantity, price, cost, discount and many numbered columns) and
 * adds no behaviour beyond defaults. It has the same properties as PAR_COMPD, but its constructor
 * fills all of them.
 */
using System;

namespace Model.Entities
{
    public class PAR_COMPC
    {

        /// <summary>
        /// Each string starts as an empty string and each number as 0, so a fresh line has no
        /// nulls. This differs from PAR_COMPD, whose constructor fills only four fields, and from
        /// PAR_COMPO, which has no constructor.
        /// </summary>
        public PAR_COMPC()
        {
            this.CVE_ART = "";
            this.LIN_PROD = "";
            this.TOT_PARTIDA = 0;
            this.DESCU = 0;
            this.CVE_DOC = "";
            this.NUM_PAR = 0;
            this.CANT = 0;
            this.PXR = 0;
            this.PREC = 0;
            this.COST = 0;
            this.IMPU1 = 0;
            this.IMPU2 = 0;
            this.IMPU3 = 0;
            this.IMPU4 = 0;
            this.IMP1APLA = 0;
            this.IMP2APLA = 0;
            this.IMP3APLA = 0;
            this.IMP4APLA = 0;
            this.TOTIMP1 = 0;
            this.TOTIMP2 = 0;
            this.TOTIMP3 = 0;
            this.TOTIMP4 = 0;
            this.ACT_INV = "";
            this.TIP_CAM = 0;
            this.UNI_VENTA = "";
            this.TIPO_ELEM = "";
            this.TIPO_PROD = "";
            this.CVE_OBS = 0;
            this.REG_SERIE = 0;
            this.E_LTPD = 0;
            this.FACTCONV = 0;
            this.COST_DEV = 0;
            this.NUM_ALM = 0;
            this.MINDIRECTO = 0;
            this.NUM_MOV = 0;
            this.MAN_IEPS = "";
            this.APL_MAN_IMP = 0;
            this.CUOTA_IEPS = 0;
            this.APL_MAN_IEPS = "";
            this.MTO_PORC = 0;
            this.MTO_CUOTA = 0;
            this.CVE_ESQ = 0;
            this.DESCR_ART = "";
            
        }
        
        public String CVE_ART { get; set; }
        public String LIN_PROD { get; set; }
        public float TOT_PARTIDA { get; set; }
        public float DESCU { get; set; }
        public String CVE_DOC { get; set; }
        public int NUM_PAR { get; set; }
        public float CANT { get; set; }
        public float PXR { get; set; }
        public float PREC { get; set; }
        public float COST { get; set; }
        /// <summary>
        /// The columns come in four numbered sets with the same 1-to-4 range: IMPU1 to IMPU4 and
        /// TOTIMP1 to TOTIMP4 are float, while IMP1APLA to IMP4APLA are int.
        /// </summary>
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
        public String ACT_INV { get; set; }
        public float TIP_CAM { get; set; }
        public String UNI_VENTA { get; set; }
        public String TIPO_ELEM { get; set; }
        public String TIPO_PROD { get; set; }
        public int CVE_OBS { get; set; }
        public int REG_SERIE { get; set; }
        public int E_LTPD { get; set; }
        public float FACTCONV { get; set; }
        public float COST_DEV { get; set; }
        public int NUM_ALM { get; set; }
        public float MINDIRECTO { get; set; }
        public int NUM_MOV { get; set; }
        public String MAN_IEPS { get; set; }
        /// <summary>
        /// These four are nullable but the constructor starts them at 0, so HasValue is true on a
        /// new line until code assigns null.
        /// </summary>
        public int? APL_MAN_IMP { get; set; }
        public float? CUOTA_IEPS { get; set; }
        public String APL_MAN_IEPS { get; set; }
        public float? MTO_PORC { get; set; }
        public float? MTO_CUOTA { get; set; }
        public int CVE_ESQ { get; set; }
        public String DESCR_ART { get; set; }

    }
}
