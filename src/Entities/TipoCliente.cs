/*
 * Describes a client type by a numeric key, a classification text and a description. The key
 * starts at 0 and both texts start empty.
 */
using System;

namespace Model.Entities{
	/// <summary>
	/// Clase, Clasificacion
	/// </summary>
	public class TipoCliente
	{
		public TipoCliente ()
		{
			Clave = 0;
			Clasf = "";
			Descripcion = "";
		}
		public Int32 Clave { get;set;}
		public string Clasf { get;set;}
		public string Descripcion { get;set;}
	}
}
