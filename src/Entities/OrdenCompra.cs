/*
 * Holds an order header and its ProductoOrdenCompra lines, and computes totals from those lines on
 * demand instead of storing them. Subtotal, TotalDescuento, TotalIva and TotalIeps each walk
 * Productos on every read, and CalculoTotal combines them, so the list must not be null. Setting
 * Descuento pushes the new value into each current line's Descuento1, and lines added later do not
 * receive it. The indexer supplies IDataErrorInfo validation for RefProveedor only.
 */
using System.ComponentModel;
using System.Linq;
using System;
using System.Collections.Generic;

namespace Model.Entities
{
	public class OrdenCompra : IDataErrorInfo
    {
		float descuento, descuentoFinanciero;

        public OrdenCompra()
        {
			Folio = 0;
			ClaveProveedor = "";
			RefProveedor = "";
			FechaRecepcion = DateTime.Now;
			Entrega = "";
			Observacion = new Observacion();
			FechaElaboracion = DateTime.Now;
			// FechaDocumento takes FechaElaboracion's value, so both start identical instead of
			// differing by two separate DateTime.Now reads.
			FechaDocumento = FechaElaboracion;
			descuento = 0;
			descuentoFinanciero = 0;
			Tot4 = "";
			Productos = new List<ProductoOrdenCompra> ();
		}

		public string getFechaElaboracion(){
			// Milliseconds are not formatted: the trailing .000 is copied literally, so the text
			// always ends in .000.
			string fecha = FechaElaboracion.ToString ("dd/MM/yyyy HH:mm:ss.000");
			return fecha;
		}

		public int Folio{ get; set; }
        public string ClaveProveedor{ get; set; }
        public string RefProveedor{ get; set; }
        public DateTime FechaRecepcion{ get; set; }
        public DateTime FechaDocumento{ get; set; }
        public float Subtotal { 
			get{ 
				// An empty Productos list sums to 0.
				float subtotal = Productos.Sum(p => p.Subtotal);
				return subtotal;
			}
		}
        public string Entrega{ get; set; }
        public Observacion Observacion{ get; set; }
        public DateTime FechaElaboracion{ get; set; }
        public float Descuento{ 
			get{ return descuento; } 
			set{ 
				if(descuento != value){
					descuento = value;
					// Only lines present at assignment time get the value; assigning the same
					// value again does nothing because of the check above.
					Productos.ForEach(p => p.Descuento1 = descuento);
				}
			} 
		}

		public float TotalDescuento{ 
			get{
				float Total = 0;
				foreach (ProductoOrdenCompra producto in Productos) {
					float tDesc = producto.TotalDescuento;		
					Total += tDesc;
				}
				return Total;	
			}
		}
		public float TotalIva{ 
			get{
				float Total = 0;
				foreach (ProductoOrdenCompra producto in Productos) {
					float tDesc = producto.TIva;		
					Total += tDesc;
				}
				return Total;	
			}
		}
		public float TotalIeps{ 
			get{
				float Total = 0;
				foreach (ProductoOrdenCompra producto in Productos) {
					float tDesc = producto.TIeps;		
					Total += tDesc;
				}
				return Total;	
			}
		}
		public float CalculoTotal{ 
			get{
				// Example: subtotal 100, discount 10, Ieps 5 and Iva 15 give 110.
				float Total = Subtotal - TotalDescuento + TotalIeps + TotalIva;
				return Total;	
			}
		}
		/// <summary>
		/// Stored only; none of the totals in this class reads it.
		/// </summary>
		public float DescuentoFinanciero{
			get{ return descuentoFinanciero; } 
			set{ 
				if(descuentoFinanciero != value){
					descuentoFinanciero = value;
				}
			} 
		}
		public string Tot4{ get; set; }
        public int NumeroAlmacen { get; set; }
        public List<ProductoOrdenCompra> Productos { get; set; }
        public Proveedor Proveedor { get; set; }
        /// <summary>
        /// Always empty, so only the per-column indexer reports errors.
        /// </summary>
        public string Error {
            get{ return string.Empty; }
        }
        public float IMPORTE { get; set; }

        public string this[string columnName]
        {
            get
            {
				string error = string.Empty;
				// A null or empty RefProveedor yields the message; every other column, and a
				// filled RefProveedor, yields an empty string.
				if(columnName.Equals("RefProveedor")){
					if(string.IsNullOrEmpty(RefProveedor))
						error = "El campo referencia de proveedor es un campo obligatorio";
				}else
					error = string.Empty;
				
				return error;
            }
        }

		/// <summary>
		/// Copies the header fields into a new order but starts with an empty Productos list, so
		/// every computed total of the copy is zero until lines are added; Observacion is the same
		/// object as in the source, not a duplicate.
		/// </summary>
		public static OrdenCompra copy(OrdenCompra orden)
		{
			OrdenCompra nuevaOrden = new OrdenCompra();
			nuevaOrden.Folio = orden.Folio;
			nuevaOrden.ClaveProveedor = orden.ClaveProveedor;
			nuevaOrden.Proveedor = orden.Proveedor;
			nuevaOrden.RefProveedor = orden.RefProveedor;
			nuevaOrden.FechaRecepcion = orden.FechaRecepcion;
			nuevaOrden.Entrega = orden.Entrega;
			nuevaOrden.Observacion = orden.Observacion;
			nuevaOrden.FechaElaboracion = orden.FechaElaboracion;
			nuevaOrden.FechaDocumento = orden.FechaDocumento;
			nuevaOrden.descuento = orden.descuento;
			nuevaOrden.descuentoFinanciero = orden.descuentoFinanciero;
			nuevaOrden.Tot4 = orden.Tot4;
			nuevaOrden.NumeroAlmacen = orden.NumeroAlmacen;
			nuevaOrden.Productos = new List<ProductoOrdenCompra> ();
			return nuevaOrden;
		}
	}
}
