/*
 * Holds three sales totals for a movement summary report: the amount to date, the annual amount
 * and the previous month's amount. All three start at zero.
 */
namespace Model.Entities{
	public class SummaryMinveReport
	{
		public SummaryMinveReport () {
			VentaAlDiaDeHoy = 0;
			VentaAnual = 0;
			VentaMesAnterior = 0;
		}
		public float VentaAlDiaDeHoy { get;set;}
		public float VentaAnual { get;set;}
		public float VentaMesAnterior { get;set;}
	}
}
