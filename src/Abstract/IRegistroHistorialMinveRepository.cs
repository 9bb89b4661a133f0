/*
 * Declares the same save, list-unprocessed and mark-processed log as RegistroHistorialInve, but
 * holding KardexSae7 entries.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IRegistroHistorialMinveRepository
    {
        IEnumerable<KardexSae7> getRegistros();
        IEnumerable<KardexSae7> getRegistrosNoProcesados();
        bool save(KardexSae7 registro);
        bool updateAsProcesado(KardexSae7 registro);
    }
}
