using System.Collections.Generic;

namespace Model.Entities
{
    /// <summary>
    /// The day's document exchanged between branches as XML. Productos starts empty.
    /// </summary>
    public class DiaSalida
    {
        public DiaSalida()
        {
            Productos = new List<DiaSalida_Producto>();
        }

        public int Id { get; set; }
        public string NumeroSucursal { get; set; }
        public List<DiaSalida_Producto> Productos { get; set; }
    }
}
