using System.ComponentModel;

namespace Model.Entities {
	/// <summary>
	/// Representa los datos generales de un nuevo producto.
	/// Los valores son inicializados con valores por defecto.
	/// </summary>
	public class DatosGenerales : INotifyPropertyChanged {
		private string clave;
		private string descripcion;

		/// <summary>
		/// Assigns through the setters, so Clave and Descripcion raise notifications. A factor and
		/// package size of 1 leave quantities unchanged.
		/// </summary>
		public DatosGenerales(){
			Clave = "";
			Folio = "";
			Descripcion = "";
			Tipo = TipoProducto.Producto;
			Linea = "";
			TiempoSurtido = 0;
			ControlAlmacen = "";
			Volumen = 0;
			Peso = 0;
			UnidadEntrada = "";
			UnidadSalida = "";
			FactorEntreUnidades = 1;
			UnidadDeEmpaque = 1;
			CodigoProdServ = "";
			ClasificacionContable = "";
		}

		/// <summary>
		/// Goes through the setters, so the length limits apply again. The copy starts with no
		/// PropertyChanged subscribers.
		/// </summary>
		public DatosGenerales clone()
		{
			DatosGenerales datos = new DatosGenerales();
			datos.Clave = Clave;
			datos.Folio = Folio;
			datos.Descripcion = Descripcion;
			datos.Tipo = Tipo;
			datos.Linea = Linea;
			datos.TiempoSurtido = TiempoSurtido;
			datos.ControlAlmacen = ControlAlmacen;
			datos.Volumen = Volumen;
			datos.Peso = Peso;
			datos.UnidadEntrada = UnidadEntrada;
			datos.UnidadSalida = UnidadSalida;
			datos.FactorEntreUnidades = FactorEntreUnidades;
			datos.UnidadDeEmpaque = UnidadDeEmpaque;
			datos.CodigoProdServ = CodigoProdServ;
			datos.ClasificacionContable = ClasificacionContable;
			return datos;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		void notify(string propName){
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (propName));
			}
		}

		/// <summary>
		/// Clave con la cual se identifica el producto
		/// (16 chars maximo)
		/// </summary>
		public string Clave{
			get{ return clave; }
			set{
				// A value longer than 16 characters is dropped without notice, and the previous
				// key stays.
				if (value != clave && value.Length <= 16) {
					clave = value;
					notify ("Clave");
				}
			}
		}

		/// <summary>
		/// Folio con la cual se identifica el producto
		/// </summary>
		public string Folio { get; set; }

		/// <summary>
		/// Nombre con el cual se identificara el producto.
		/// (40 chars maximo)
		/// </summary>
		public string Descripcion{
			get{ return descripcion; }
			set{
				// A value longer than 40 characters is dropped without notice, and the previous
				// description stays.
				if (value != descripcion && value.Length <= 40) {
					descripcion = value;
					notify ("Descripcion");
				}
			}
		}

		/// <summary>
		/// Tipo de producto.
		/// - Compuesto
		/// - Producto
		/// - Kit
		///  
		/// Por defecto es Producto.
		/// </summary>
		public TipoProducto Tipo { get; set; }

		/// <summary>
		/// El nombre de la Linea a la que pertenece el producto.
		/// </summary>
		public string Linea { get; set; }

		/// <summary>
		/// El tiempo de surtido de este producto.
		/// </summary>
		public int TiempoSurtido { get; set; }

		/// <summary>
		/// En caso de configurar el inventario por centros de costos.
		/// Contiene el centro de costo en el que se registrara el inventario de este producto.
		/// </summary>
		public string ControlAlmacen { get; set; }

		/// <summary>
		/// El volumen de este producto en dimensiones [cm^3].
		/// </summary>
		public float Volumen { get; set; }

		/// <summary>
		/// Peso del producto en [kg].
		/// </summary>
		public float Peso { get; set; }

		/// <summary>
		/// Unidad de entrada.
		/// Unidad utilizada para todas las operaciones dentro del sistema.
		/// </summary>
		public string UnidadEntrada { get; set; }

		/// <summary>
		/// Unidad de salida.
		/// Unidad utilizada para las facturas y todo lo relacionado con el publico.
		/// </summary>
		public string UnidadSalida { get; set; }

		/// <summary>
		/// El factor de conversión entre la unidad de entrada y la unidad de salida.
		/// </summary>
		public float FactorEntreUnidades { get; set; }

		/// <summary>
		///  Unidades que contiene el empaque de este producto.
		/// </summary>
		public float UnidadDeEmpaque { get; set; }

		/// <summary>
		/// Codigo ProdServ.
		/// </summary>
		public string CodigoProdServ{ get; set; }

		/// <summary>
		/// Clasificación contable
		/// </summary>
		public string ClasificacionContable { get; set; }
	}
}
