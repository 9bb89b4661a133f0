/*
 * Represents a sale from one branch, identified by Id, UUID and date. Its product lines are kept
 * in a list that the constructor creates empty, so lines can be added straight away.
 */
using System;
using System.Collections.Generic;

namespace Model.Entities
{
	public class VentaBriletec
	{
		public VentaBriletec() {
			Productos = new List<VentaBriletec_Producto>();
		}
		public int Id { get; set;}
		public string UUID { get;set;}
		public DateTime Date { get; set; }
		public string NumeroSucursal { get;set;}

        public List<VentaBriletec_Producto> Productos { get; set; }
	}


}
