/*
 * Declares a log of RegistroReplicaBriletecProdChanges entries: list those still to be processed,
 * save, update, and search one pending entry by string Id.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IRegistroReplicaBriletecProdChangesRepository
    {
        IEnumerable<RegistroReplicaBriletecProdChanges> getRegistrosPorProcesar();
        bool save(RegistroReplicaBriletecProdChanges registro);
        bool update(RegistroReplicaBriletecProdChanges registro);
        RegistroReplicaBriletecProdChanges searchRegistroPorProcesar(string Id);
    }
}
