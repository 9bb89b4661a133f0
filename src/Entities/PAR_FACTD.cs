/*
 * Holds one document line with the same properties as PAR_FACTC, in the same order, and has no
 * constructor or logic. Strings start null and numbers at 0.
 */
using System;

namespace Model.Entities
{
    public class PAR_FACTD
    {
	    public String CVE_DOC { get; set; }
	    public int NUM_PAR { get; set; }
	    public String CVE_ART { get; set; }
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
	    public String ACT_INV { get; set; }
	    public int NUM_ALM { get; set; }
	    public String POLIT_APLI { get; set; }
	    public float TIP_CAM { get; set; }
	    public String UNI_VENTA { get; set; }
	    public String TIPO_PROD { get; set; }
        /// <summary>
        /// This is the one type difference from PAR_FACTC: CVE_OBS is an int here and a string
        /// there. Copying a row between the two needs a conversion, and an unset value reads 0 here
        /// but null there.
        /// </summary>
        public int CVE_OBS { get; set; }
	    public int REG_SERIE { get; set; }
	    public int E_LTPD { get; set; }
	    public String TIPO_ELEM { get; set; }
	    public int NUM_MOV { get; set; }
	    public float TOT_PARTIDA { get; set; }
	    public String IMPRIMIR { get; set; }
	    public String MAN_IEPS { get; set; }
        /// <summary>
        /// These are plain non-nullable types, so an unset row reads 0 for them, unlike the
        /// nullable versions in the PAR_COMP classes.
        /// </summary>
        public int APL_MAN_IMP { get; set; }
        public float CUOTA_IEPS { get; set; }
        public String APL_MAN_IEPS { get; set; }
	    public float MTO_PORC { get; set; }
	    public float MTO_CUOTA { get; set; }
	    public int CVE_ESQ { get; set; }
	    public String DESCR_ART { get; set; }
        public String UUID { get; set; }
        /// <summary>
        /// When never set, VERSION_SINC stays DateTime.MinValue and UUID stays null.
        /// </summary>
        public DateTime VERSION_SINC { get; set; }
    }
}
