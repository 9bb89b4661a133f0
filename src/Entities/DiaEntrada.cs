using System.Collections.Generic;

namespace Model.Entities
{
    /// <summary>
    /// The day's document exchanged between branches as XML. Productos starts empty.
    /// </summary>
    public class DiaEntrada
    {
        public DiaEntrada()
        {
            Productos = new List<DiaEntrada_Producto>();
        }

        public int Id { get; set; }
        public string NumeroSucursal { get; set; }
        public List<DiaEntrada_Producto> Productos { get; set; }
    }
}
