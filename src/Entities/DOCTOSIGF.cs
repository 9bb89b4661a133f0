namespace Model.Entities
{
    /// <summary>
    /// A row of the SAE sales document link table (DOCTOSIGF): which line of which document came from which.
    /// </summary>
    public class DOCTOSIGF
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
