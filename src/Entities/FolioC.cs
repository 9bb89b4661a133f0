namespace Model.Entities
{
    /// <summary>
    /// Last folio of a purchase document series (SAE FOLIOSC), advanced in memory before it is written back.
    /// </summary>
    public class FolioC
    {
        public int NumeroFolio { get; set; }

        /// <summary>
        /// Adds one to the folio held in memory.
        /// </summary>
        public void NextFolio()
        {
            NumeroFolio = NumeroFolio + 1;
        }
    }
}
