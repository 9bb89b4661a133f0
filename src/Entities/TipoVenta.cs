/*
 * Holds a sale type with a numeric key and a description, raising PropertyChanged so bound views
 * refresh when either value changes.
 */
using System.ComponentModel;

namespace Model.Entities{
	public class TipoVenta:INotifyPropertyChanged
	{

		public TipoVenta ()
		{
			clave = 0;
			descripcion = "";
		}

		/// <summary>
		/// Raises the event only when handlers are attached, so setting a property with no
		/// listeners does nothing beyond storing the value.
		/// </summary>
		public void notify (string propName){
			if(PropertyChanged != null)
				PropertyChanged (this,new PropertyChangedEventArgs (propName));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private int clave;
		public int Clave { 
			get { return this.clave; } 
			set{
				// Skips the notification when the value is unchanged, so assigning the same key
				// twice fires the event only once.
				if(value != clave)
				{
					clave = value;
					notify ("Clave");
				}
			}
		}

		private string descripcion;
		public string  Descripcion {
			get{return this.descripcion;}
			set{
				if(value != descripcion){
					descripcion = value;
					notify ("Descripcion");
				}
			}
		}

	}
}
