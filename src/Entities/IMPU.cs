namespace Model.Entities
{
    /// <summary>
    /// Tax scheme row (SAE table IMPU): the four tax rates in percent (1 is IEPS, 4 is IVA) and
    /// how each one applies, copied onto the document lines.
    /// </summary>
    public class IMPU
    {
        public float IMPUESTO1 { get; set; }
        public float IMPUESTO2 { get; set; }
        public float IMPUESTO3 { get; set; }
        public float IMPUESTO4 { get; set; }
        public int IMP1APLICA { get; set; }
        public int IMP2APLICA { get; set; }
        public int IMP3APLICA { get; set; }
        public int IMP4APLICA { get; set; }
    }
}
