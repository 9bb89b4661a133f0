/*
 * Describes one line of an XML purchase: quantity, costs, discount, four tax amounts and four
 * applied tax rates, warehouse and descriptive codes. Every setter is internal, so only code in
 * the same assembly can fill a line, while other code can only read it. The constructor sets
 * numbers to 0 and texts to empty. The exceptions are FactConv, which starts at "1", and RowState,
 * which starts at 4.
 */
namespace Model.Entities
{
	public class XmlCompraPartida
	{
		public XmlCompraPartida ()
		{
			Cantidad = 0;
			Clave = "";
			Costo = 0;
			CostoSinRedo = 0;
			Desc1 = 0;
			// The conversion factor is kept as text and defaults to "1".
			FactConv = "1";
			Imp1Apla = 0;
			Imp2Apla = 0;
			Imp3Apla = 0;
			Imp4Apla = 0;
			Impu1 = 0;
			Impu2 = 0;
			Impu3 = 0;
			Impu4 = 0;
			LinkField = "";
			MinDirecto = 0;
			NumAlma = 0;
			Observacion = "";
			Precio = 0;
			// Stored as text, while Precio is a float.
			PrecioSinRedo = "";
			RegGpoProd = "";
			RowState = 4;
			// The line exchange rate starts at 0, while the purchase header's rate starts at 1.
			TipoCambio = 0;
			TipoElem = "";
			TipoProd = "";
			UniVenta = "";
		}
		/// <summary>
		/// Quantity is an integer, so fractional quantities cannot be held on a line.
		/// </summary>
		public int Cantidad { get; internal set;}
		public string Clave { get; internal set;}
		public float Costo { get; internal set;}
		public float CostoSinRedo { get; internal set;}
		public float Desc1 { get; internal set;}
		public string FactConv { get; internal set;}
		public float Imp1Apla { get; internal set;}
		public float Imp2Apla { get; internal set;}
		public float Imp3Apla { get; internal set;}
		public float Imp4Apla { get; internal set;}
		public float Impu1 { get; internal set;}
		public float Impu2 { get; internal set;}
		public float Impu3 { get; internal set;}
		public float Impu4 { get; internal set;}
		public string LinkField { get; internal set;}
		public float MinDirecto { get; internal set;}
		public int NumAlma { get; internal set;}
		public string Observacion { get; internal set;}
		public float Precio { get; internal set;}
		public string PrecioSinRedo { get; internal set;}
		public string RegGpoProd { get; internal set;}
		public int RowState { get; internal set;}
		public float TipoCambio { get; internal set;}
		public string TipoElem { get; internal set;}
		public string TipoProd { get; internal set;}
		public string UniVenta { get; internal set;}
	}
}
