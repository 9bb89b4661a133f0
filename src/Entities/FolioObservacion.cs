namespace Model.Entities
{
    /// <summary>
    /// Last observation key used; each saved observation takes the next one.
    /// </summary>
    public class FolioObservacion
    {
        public int NumeroFolio { get; set; }

        /// <summary>
        /// Adds one to the key held in memory.
        /// </summary>
        public void NextFolio()
        {
            NumeroFolio = NumeroFolio + 1;
        }
    }
}
