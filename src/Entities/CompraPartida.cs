/*
 * Carries one purchase line as plain text, amounts and quantities included, so any sum, comparison
 * or sort needs a parse first, and an empty or null column passes through as is rather than
 * becoming zero.
 */
namespace Model.Entities
{
    /// <summary>
    /// A purchase line (PAR_COMPC) as listed: every column is kept as the text it reads as.
    /// </summary>
    public class CompraPartida
    {
        public string CVE_DOC { get; set; }
        public string NUM_PAR { get; set; }
        public string CVE_ART { get; set; }
        /// <summary>
        /// CANT, PREC and COST compare as text: "10" sorts before "9", so numeric order needs a
        /// conversion, and parsing an empty value fails.
        /// </summary>
        public string CANT { get; set; }
        public string PXR { get; set; }
        public string PREC { get; set; }
        public string COST { get; set; }
        /// <summary>
        /// IMPU, IMPnAPLA and TOTIMP each come in slots numbered 1 to 4; across the three groups,
        /// matching members share only their slot number.
        /// </summary>
        public string IMPU1 { get; set; }
        public string IMPU2 { get; set; }
        public string IMPU3 { get; set; }
        public string IMPU4 { get; set; }
        public string IMP1APLA { get; set; }
        public string IMP2APLA { get; set; }
        public string IMP3APLA { get; set; }
        public string IMP4APLA { get; set; }
        public string TOTIMP1 { get; set; }
        public string TOTIMP2 { get; set; }
        public string TOTIMP3 { get; set; }
        public string TOTIMP4 { get; set; }
        public string DESCU { get; set; }
        public string ACT_INV { get; set; }
        public string TIP_CAM { get; set; }
        public string UNI_VENTA { get; set; }
        public string TIPO_ELEM { get; set; }
        public string TIPO_PROD { get; set; }
        public string CVE_OBS { get; set; }
        public string REG_SERIE { get; set; }
        public string E_LTPD { get; set; }
        public string FACTCONV { get; set; }
        public string COST_DEV { get; set; }
        public string NUM_ALM { get; set; }
        public string MINDIRECTO { get; set; }
        public string NUM_MOV { get; set; }
        public string TOT_PARTIDA { get; set; }
        public string MAN_IEPS { get; set; }
        public string APL_MAN_IMP { get; set; }
        public string CUOTA_IEPS { get; set; }
        public string APL_MAN_IEPS { get; set; }
        public string MTO_PORC { get; set; }
        public string MTO_CUOTA { get; set; }
        public string CVE_ESQ { get; set; }
        public string DESCR_ART { get; set; }
    }
}
