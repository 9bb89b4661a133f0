namespace Model.Entities
{
    /// <summary>
    /// Last delivery note folio (ULT_DOC).
    /// </summary>
    public class FolioRemision
    {
        public int NumeroFolio { get; set; }
    }
}
