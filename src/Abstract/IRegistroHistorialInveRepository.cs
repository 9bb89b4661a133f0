/*
 * Declares the RegistroHistorialInve log: list all entries or only unprocessed ones, save a new
 * entry, and mark an entry processed, so entries leave the unprocessed list through
 * updateAsProcesado.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IRegistroHistorialInveRepository
    {
        IEnumerable<RegistroHistorialInve> getRegistros();
        IEnumerable<RegistroHistorialInve> getRegistrosNoProcesados();
        bool save(RegistroHistorialInve registro);
        bool updateAsProcesado(RegistroHistorialInve registro);
    }
}
