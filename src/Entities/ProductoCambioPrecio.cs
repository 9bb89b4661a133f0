/*
 * Models one editable row of a price change: raw inputs (list price, four discounts, Iva, Ieps,
 * package units, target margin, current Precio1 and Precio3) plus lookup keys, with the costs,
 * margins and proposed prices computed on every read. Setters that feed a computation raise
 * PropertyChanged for each derived property so bound views refresh them, and they set IsModified.
 * From builds a row from a ProductoOrdenCompra and then clears IsModified. IsValid combines seven
 * flags that this class never changes itself, so they must be set from outside.
 */
using System;
using System.ComponentModel;

namespace Model.Entities {
	/// <summary>
	/// Representa un nuevo producto al que se le cambiara su precio.
	/// 
	/// Por defecto los valores son inicializado con 0 en los valores numericos
	/// y una cadena vacia en las cadenas.
	/// </summary>
	public class ProductoCambioPrecio : INotifyPropertyChanged {
		private string descripcion;
		private float precioLista;
		private float unidadEmpaque;
		private float iva;
		private float ieps;
		private float desc1, desc2, desc3, desc4;
		private string lineaProduccion;
		private int claveEsquemaImpu;
		/// <summary>
		/// Public fields: writing unidadMedida, unidadAlta or margenTeorico directly skips both
		/// notification and IsModified, unlike going through their properties.
		/// </summary>
		public string unidadMedida;
		public string unidadAlta;
		public float margenTeorico;
		private string clvProv;
		private string clvCatProv;
		private string cve_prodserv;
		private string comprador;
		private string jefeDepartamento;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// cve_prodserv, comprador and jefeDepartamento are not set here and stay null until
		/// assigned; UnidadEmpaque = 0 goes through the setter but equals the default, so it raises
		/// nothing.
		/// </summary>
		public ProductoCambioPrecio() {
			Folio = 0;
			Clave = "";
			descripcion = "";
			UnidadEmpaque = 0;
			precioLista = 0;
			desc1 = desc2 = desc3 = desc4 = 0;
			iva = 0;
			ieps = 0;
			margenTeorico = 0;
			Precio1 = 0;
			Precio3 = 0;
			lineaProduccion = "";
			unidadMedida = "";
			unidadAlta = "";
			claveEsquemaImpu = 0;
			clvProv = "";
			clvCatProv = "";
			IsModified = false;
		}

		public int Folio { get; set; }
		public string Clave { get; set; }
		public string Descripcion {
			get{ return descripcion; }
			set{
				if (value != descripcion) {
					descripcion = value;
					IsModified = true;
					notify("Descripcion");
				}
			}
		}
		/// <summary>
		/// Notifies only derived properties, not UnidadEmpaque itself; CalculoNuevoPrecio3 and
		/// therefore NuevoPrecio3 depend on it.
		/// </summary>
		public float UnidadEmpaque {
			get{ return unidadEmpaque; }
			set{
				if (value != unidadEmpaque) {
					unidadEmpaque = value;
					notify("CNetoSimp");
					notify("CNetoCImp");
					notify("NuevoPrecio1");
					notify("NuevoPrecio3");
					notify("MargenReal");
					notify("Diferencia");
					notify("CalculoNuevoPrecio1");
					notify("CalculoNuevoPrecio3");
					IsModified = true;
				}
			}
		}
		public float PrecioLista {
			get{ return precioLista; }
			set{
				if (value != precioLista) {
					precioLista = value;
					notify("CNetoSimp");
					notify("CNetoCImp");
					notify("NuevoPrecio1");
					notify("NuevoPrecio3");
					notify("MargenReal");
					notify("Diferencia");
					notify("CalculoNuevoPrecio1");
					notify("CalculoNuevoPrecio3");
					IsModified = true;
				}
			}
		}
		/// <summary>
		/// Unlike most setters here, Desc1 to Desc4 have no equality check, so every assignment,
		/// even of the same value, raises the notifications and sets IsModified.
		/// </summary>
		public float Desc1 {
			get{ return desc1; }
			set{
				desc1 = value;
				notify("CNetoSimp");
				notify("CNetoCImp");
				notify("NuevoPrecio1");
				notify("NuevoPrecio3");
				notify("MargenReal");
				notify("Diferencia");
				notify("CalculoNuevoPrecio1");
				notify("CalculoNuevoPrecio3");
				IsModified = true;
			}
		}
		public float Desc2 {
			get{ return desc2; }
			set{
				desc2 = value;
				notify("CNetoSimp");
				notify("CNetoCImp");
				notify("NuevoPrecio1");
				notify("NuevoPrecio3");
				notify("MargenReal");
				notify("Diferencia");
				notify("CalculoNuevoPrecio1");
				notify("CalculoNuevoPrecio3");
				IsModified = true;
			}
		}
		public float Desc3 {
			get{ return desc3; }
			set{
				desc3 = value;
				notify("CNetoSimp");
				notify("CNetoCImp");
				notify("NuevoPrecio1");
				notify("NuevoPrecio3");
				notify("MargenReal");
				notify("Diferencia");
				notify("CalculoNuevoPrecio1");
				notify("CalculoNuevoPrecio3");
				IsModified = true;
			}
		}
		public float Desc4 {
			get{ return desc4; }
			set{
				desc4 = value;
				notify("CNetoSimp");
				notify("CNetoCImp");
				notify("NuevoPrecio1");
				notify("NuevoPrecio3");
				notify("MargenReal");
				notify("Diferencia");
				notify("CalculoNuevoPrecio1");
				notify("CalculoNuevoPrecio3");
				IsModified = true;
			}
		}
		/// <summary>
		/// Applies the four discounts in sequence, each to the already reduced amount. Example:
		/// list price 100 with Desc1 10 and Desc2 5 gives 90, then 85.5, not 85.
		/// </summary>
		public float CNetoSimp {
			get{
				float CNetoSimp = precioLista;
				CNetoSimp -= CNetoSimp * Desc1 / 100;
				CNetoSimp -= CNetoSimp * Desc2 / 100;
				CNetoSimp -= CNetoSimp * Desc3 / 100;
				CNetoSimp -= CNetoSimp * Desc4 / 100;
				return CNetoSimp;
			}
		}
		public float Iva {
			get{ return iva; }
			set{
				if (value != iva) {
					iva = value;
					notify("Iva");
					notify("CNetoSimp");
					notify("CNetoCImp");
					notify("NuevoPrecio1");
					notify("NuevoPrecio3");
					notify("MargenReal");
					notify("Diferencia");
					notify("CalculoNuevoPrecio1");
					notify("CalculoNuevoPrecio3");
					IsModified = true;
				}
			}
		}
		public float Ieps {
			get{ return ieps; }
			set{
				if (value != ieps) {
					ieps = value;
					notify("Ieps");
					notify("CNetoSimp");
					notify("CNetoCImp");
					notify("NuevoPrecio1");
					notify("NuevoPrecio3");
					notify("MargenReal");
					notify("Diferencia");
					notify("CalculoNuevoPrecio1");
					notify("CalculoNuevoPrecio3");
					IsModified = true;
				}
			}
		}
		/// <summary>
		/// Ieps applies to the net cost and Iva to the net cost plus Ieps, the same order as
		/// Esquema. Example: 85.5 with Ieps 0 and Iva 16 gives 99.18.
		/// </summary>
		public float CNetoCImp {
			get{
				float CNetoSimp = this.CNetoSimp;

				float CalcImporteImpuestoUnoSIva = CNetoSimp * Ieps / 100;
				float CalCulcoImporteIvaDelIeps = (CNetoSimp + CalcImporteImpuestoUnoSIva) * Iva / 100;
				float CalcImporteTotalVentaImporteDelIva = CalCulcoImporteIvaDelIeps + CalcImporteImpuestoUnoSIva;
				float CalcImporteVentaconImpuesto = CNetoSimp + CalcImporteTotalVentaImporteDelIva;

				return CalcImporteVentaconImpuesto;
			}
		}
		public float MargenTeorico {
			get{ return margenTeorico;  }
			set{
				if (value != margenTeorico) {
					margenTeorico = value;
					notify("Diferencia");
					notify("NuevoPrecio1");
					notify("NuevoPrecio3");
					notify("CalculoNuevoPrecio1");
					notify("CalculoNuevoPrecio3");
					IsModified = true;
				}
			}
		}
		public float MargenReal{
			get{
				// Margin of Precio1 over the taxed cost, as a percentage of Precio1. Example:
				// Precio1 120 and CNetoCImp 90 give 25.
				float MargenReal = ((Precio1 - CNetoCImp) / Precio1) * 100;
				// A Precio1 of 0 makes the quotient infinite or NaN; both become 0 before rounding
				// to three decimals.
				if (MargenReal.Equals (float.NaN) || float.IsInfinity (MargenReal)) {
					MargenReal = 0.0f;
				}
				MargenReal = (float)Math.Round (MargenReal, 3);
				return MargenReal;
			}
		}
		public float Diferencia {
			get{
				// Positive when the current price gives more margin than the target.
				float Diferencia = MargenReal - MargenTeorico;
				return Diferencia;
			}
		}
		/// <summary>
		/// Plain properties: assigning Precio1 or Precio3 raises no notification and leaves
		/// IsModified unchanged, even though MargenReal and the NuevoPrecio properties read them.
		/// </summary>
		public float Precio1 { get; set; }
		public float Precio3 { get; set; }
		public float NuevoPrecio1 {
			get{
				// A computed value of exactly 0, as when the taxed cost is 0, falls back to the
				// current Precio1; NuevoPrecio3 does the same with Precio3.
				if (CalculoNuevoPrecio1 == 0.0f) {
					return Precio1;
				}
				else {
					return CalculoNuevoPrecio1;
				}
			}
		}
		public float NuevoPrecio3 {
			get{
				if (CalculoNuevoPrecio3 == 0.0f) {
					return Precio3;
				}
				else {
					return CalculoNuevoPrecio3;
				}
			}
		}
		public float CalculoNuevoPrecio1 {
			get{
				// Price at which the taxed cost leaves margenTeorico as a margin on the sale
				// price. Example: taxed cost 80 and margin 20 give 80 / 0.8 = 100.
				float CalculoNuevoPrecio1 = CNetoCImp / (1 - margenTeorico / 100);
				return CalculoNuevoPrecio1;
			}
		}
		public float CalculoNuevoPrecio3 {
			get{
				// Scales the unit price by UnidadEmpaque; an UnidadEmpaque of 0 makes this 0, so
				// NuevoPrecio3 then falls back to Precio3.
				float CalculoNuevoPrecio3 = CalculoNuevoPrecio1 * UnidadEmpaque;
				return CalculoNuevoPrecio3;
			}
		}
		/// <summary>
		/// This and the following key setters notify only their own name and mark the row modified,
		/// since no computed value reads them.
		/// </summary>
		public string LineaProduccion {
			get{ return lineaProduccion;  }
			set{
				if (value != lineaProduccion) {
					lineaProduccion = value;
					notify("LineaProduccion");
					IsModified = true;
				}
			}
		}
		public string UnidadMedida {
			get{ return unidadMedida;  }
			set{
				if (value != unidadMedida) {
					unidadMedida = value;
					notify("UnidadMedida");
					IsModified = true;
				}
			}
		}
		public string UnidadAlta {
			get{ return unidadAlta;  }
			set{
				if (value != unidadAlta) {
					unidadAlta = value;
					notify("UnidadAlta");
					IsModified = true;
				}
			}
		}
		public int ClaveEsquemaImpu {
			get{ return claveEsquemaImpu;  }
			set{
				if (value != claveEsquemaImpu) {
					claveEsquemaImpu = value;
					notify("ClaveEsquemaImpu");
					IsModified = true;
				}
			}
		}
		public string ClvProv {
			get{ return clvProv;  }
			set{
				if (value != clvProv) {
					clvProv = value;
					notify("ClvProv");
					IsModified = true;
				}
			}
		}
		public string ClvCatProv {
			get{ return clvCatProv;  }
			set{
				if (value != clvCatProv) {
					clvCatProv = value;
					notify("ClvCatProv");
					IsModified = true;
				}
			}
		}
		public string CVE_PRODSERV{
			get{ return cve_prodserv; }
			set{
				if (value != cve_prodserv) {
					cve_prodserv = value;
					notify("CVE_PRODSERV");
					IsModified = true;
				}
			}
		}
		public string Comprador {
			get{ return comprador;  }
			set{
				if (value != comprador) {
					comprador = value;
					notify("Comprador");
					IsModified = true;
				}
			}
		}
		public string JefeDepartamento {
			get{ return jefeDepartamento; }
			set{
				if (value != jefeDepartamento) {
					jefeDepartamento = value;
					notify("JefeDepartamento");
					IsModified = true;
				}
			}
		}
		/// <summary>
		/// Default true; nothing in this class clears them, so IsValid stays true unless outside
		/// code sets a flag to false.
		/// </summary>
		public bool IsValidClaveEsquemaImpu { get; set; } = true;
		public bool IsValidLineaProduccion { get; set; } = true;
		public bool IsValidUnidadMedida { get; set; } = true;
		public bool IsValidUnidadAlta { get; set; } = true;
		public bool IsValidClvCatProv { get; set; } = true;
		public bool IsValidClvProv { get; set; } = true;
		public bool IsValidCVE_PRODSERV { get; set; } = true;

		/// <summary>
		/// Raises PropertyChanged only when a handler is attached; it is public, so outside code
		/// can force a refresh.
		/// </summary>
		public void notify(string propName){
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (propName));
			}
		}

		/// <summary>
		/// Most assignments go through setters that set IsModified, so the flag is cleared at the
		/// end to make a freshly loaded row count as unedited; Clave, Precio1 and Precio3 are plain
		/// and raise nothing.
		/// </summary>
		public static ProductoCambioPrecio From(ProductoOrdenCompra producto){
			ProductoCambioPrecio p = new ProductoCambioPrecio ();
			p.Clave = producto.Clave;
			p.Descripcion = producto.Descripcion;
			p.UnidadEmpaque = producto.UnidadEmpaque;
			p.Iva = producto.IVA;
			p.Ieps = producto.IEPS;
			p.Precio1 = producto.Precios.PrecioPublico;
			p.Precio3 = producto.Precios.PrecioLista3;
			p.ClaveEsquemaImpu = producto.EsquemaImpuesto;
			p.LineaProduccion = producto.Linea;
			p.UnidadMedida = producto.UnidadMedida;
			p.UnidadAlta = producto.UnidadAlta;
			p.ClvCatProv = producto.ClaveCategoriaProveedor;
			p.ClvProv = producto.ClaveProveedor;
			p.CVE_PRODSERV = producto.CVE_PRODSERV;
			p.Comprador = producto.Comprador;
			p.JefeDepartamento = producto.JefeDepartamento;
			p.IsModified = false;
			return p;
		}

		public bool IsModified{ get; set; }

		/// <summary>
		/// True only when all seven validity flags are true.
		/// </summary>
		public bool IsValid{ get { return(IsValidClaveEsquemaImpu && IsValidLineaProduccion && IsValidUnidadMedida && IsValidUnidadAlta && IsValidClvCatProv && IsValidClvProv && IsValidCVE_PRODSERV); }}
	}
}
