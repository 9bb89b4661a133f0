/*
 * Declares the RegistroReplicaProvClie log: list, save, update, and search one entry by folio
 * together with its entity kind, Cliente or Proveedor, and its action, Insert or Update.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IRegistroReplicaProvClieRepository
    {
        IEnumerable<RegistroReplicaProvClie> getRegistros();
        bool save(RegistroReplicaProvClie registro);
        bool update(RegistroReplicaProvClie registro);
        RegistroReplicaProvClie searchRegistro(string folio, TipoEntidadProvClie tipoEntidad, TipoAccionProvClie tipoAccion);
    }
}
