/*
 * Tax scheme with percentage rates Iva and Ieps; calcularTotalConImpuestos applies Ieps to the
 * subtotal first and Iva to the subtotal plus Ieps.
 */
namespace Model.Entities{
	public class Esquema{
		public Esquema () {
			Clave = "";
			Descripcion = "";
			Iva = 0;
			Ieps = 0;
		}
		public string Clave { get; set; }
		public string Descripcion { get; set; }
		public float Iva { get; set; }
		public float Ieps { get; set; }

		/// <summary>
		/// Example: subtotal 100, Ieps 8 and Iva 16 give 8 plus 17.28 in tax, total 125.28.
		/// </summary>
		public float calcularTotalConImpuestos(float subtotal) {
            float vEsquemaIEPSCalc = subtotal * (this.Ieps / 100);
            float vEsquemaIVACalc = (subtotal + vEsquemaIEPSCalc) * (this.Iva / 100);
            float vEsquemaTotalIVAIEPS = vEsquemaIVACalc + vEsquemaIEPSCalc;
            float vEsquemaPrecioTotal = subtotal + vEsquemaTotalIVAIEPS;
			return vEsquemaPrecioTotal;
		}
	}
}
