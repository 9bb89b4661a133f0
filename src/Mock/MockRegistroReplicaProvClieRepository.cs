/*
 * In-memory IRegistroReplicaProvClieRepository over a static list, HistorialGlobal, shared by all
 * instances; save appends, getRegistros returns the live list, and update reports success without
 * changes.
 */
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Model.Mock
{
    public class MockRegistroReplicaProvClieRepository : IRegistroReplicaProvClieRepository
    {
        public static List<RegistroReplicaProvClie> HistorialGlobal = new List<RegistroReplicaProvClie>();

        public IEnumerable<RegistroReplicaProvClie> getRegistros()
        {
            return HistorialGlobal;
        }

        public bool save(RegistroReplicaProvClie registro)
        {
            HistorialGlobal.Add(registro);
            return true;
        }

        public RegistroReplicaProvClie searchRegistro(string folio, TipoEntidadProvClie tipoEntidad, TipoAccionProvClie tipoAccion)
        {
            // Filters on folio and tipoAccion only and returns the earliest stored match, or null
            // when there is none.
            var registro = HistorialGlobal.Where(h => h.Folio == folio && h.TipoAccion == tipoAccion).FirstOrDefault();
            return registro;
        }

        public bool update(RegistroReplicaProvClie registro)
        {
            return true;
        }
    }
}
