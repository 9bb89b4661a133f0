using System;
using System.ComponentModel;


namespace Model.Entities
{
    /// <summary>
    /// Esta clase aún solo se está usando para ordenar los registros el día 26 de abril
    /// de 2016.
    /// </summary>
    public class ClasificacionContable: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The constructor assigns through the property. No handler can be attached yet, so no
        /// event fires.
        /// </summary>
        public ClasificacionContable(string nombre)
        {
            this.Nombre = nombre;
        }

        private string nombre;

        public void notify(string propName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public String Nombre
        {
            get{
                return nombre;
            }
            set{
                if(value != nombre)
                {
                    nombre = value;
                    notify("Nombre");
                }
            }
        }
    }
}
