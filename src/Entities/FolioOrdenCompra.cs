namespace Model.Entities{
	/// <summary>
	/// Representa el folio consecutivo que se genera.
	/// </summary>
	public class FolioOrdenCompra{
		public FolioOrdenCompra(){
			NumeroFolio = 0;
		}
		public int NumeroFolio { get; set; }
		/// <summary>
		/// Adds one to the folio held in memory.
		/// </summary>
		public void NextFolio(){
			int folio = NumeroFolio + 1;
			NumeroFolio = folio;
		}
	}
}
