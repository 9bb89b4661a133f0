namespace Model.Entities
{
    /// <summary>
    /// A row of the SAE purchase document link table (DOCTOSIGC): which line of which document came from which.
    /// </summary>
    public class DOCTOSIGC
    {
        public string TIP_DOC { get; set; }
        public string CVE_DOC { get; set; }
        public string ANT_SIG { get; set; }
        public string TIP_DOC_E { get; set; }
        public string CVE_DOC_E { get; set; }
        public int PARTIDA { get; set; }
        public int PART_E { get; set; }
        public float CANT_E { get; set; }
    }
}
