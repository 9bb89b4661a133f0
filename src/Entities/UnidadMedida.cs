/*
 * Holds a unit of measure with key, name and symbol, plus a derived FullDescription that joins all
 * three. Each setter raises change events for its own property and for FullDescription, so
 * bindings to the combined text stay current. An assignment that does not change the value raises
 * no event.
 */
using System;
using System.ComponentModel;

namespace Model.Entities{
	public class UnidadMedida:INotifyPropertyChanged
	{
		public UnidadMedida ()
		{
			Clave = "";
			Nombre = "";
			Simbolo = "";
		}

		/// <summary>
		/// Fires PropertyChanged only when at least one handler is attached.
		/// </summary>
		public void notify (string propName){
			if(PropertyChanged != null)
				PropertyChanged (this,new PropertyChangedEventArgs (propName));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private string clave ;

		public string Clave { 
			get {
				return this.clave;
			}
			set
			{
				if (value != clave) {
					clave = value;
					notify ("Clave");
					// FullDescription has no setter, so each input setter must announce its change
					// as well.
					notify ("FullDescription");
				}
			}
		}

		public string Nombre { 
			get {
				return this.nombre;
			}
			set
			{
				if (value != nombre) {
					nombre = value;
					notify ("Nombre");
					notify ("FullDescription");
				}
			}
		}

		public string Simbolo {
			get {
				return this.simbolo;
			}
			set
			{
				if (value != simbolo) {
					simbolo = value;
					notify ("Simbolo");
					notify ("FullDescription");
				}
			}
		}

		private string nombre ;

		private string simbolo ;



		/// <summary>
		/// Concatenates key, name and symbol with no separator, so "PZ", "Pieza" and "pz" give
		/// "PZPiezapz". A null part contributes nothing.
		/// </summary>
		public string FullDescription{
			get{
				string name = String.Format("{0}{1}{2}",Clave, Nombre, Simbolo);
				return name;
			}
			
		}


	}

}
