namespace Model.Entities
{
    /// <summary>
    /// A row of the SAE sales folio table (FOLIOSF): the last folio used by a series.
    /// </summary>
    public class FOLIOSF
    {
        public int ULT_DOC { get; set; }

        /// <summary>
        /// Adds one to the last folio held in memory.
        /// </summary>
        public void nextFolio()
        {
            ULT_DOC = ULT_DOC + 1;
        }
    }
}
