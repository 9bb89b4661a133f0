using System;

namespace Model.Entities
{
    /// <summary>
    /// A wholesaler (ERP table Mayoristas) and the supplier key it stands for.
    /// </summary>
    public class Mayorista
    {
        public int Id { get; set; }
        public string ClaveProveedor { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaModificacion { get; set; }
    }
}
