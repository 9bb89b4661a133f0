using System;

namespace Model.Entities
{
    /// <summary>
    /// A supplier or customer change waiting to be replicated (ERP HistorialReplicaProvClie).
    /// </summary>
    public class RegistroReplicaProvClie
    {
        public int Id { get; set; }
        public string Folio { get; set; }
        public TipoEntidadProvClie TipoEntidad { get; set; }
        public TipoAccionProvClie TipoAccion { get; set; }
        public TipoProcesadoProvClie TipoProcesado { get; set; }
        public string Tag { get; set; }
        public DateTime Fecha { get; set; }
    }
}
