/*
 * Declares saving an Observacion together with a FolioObservacion, reading the current folio, and
 * reading observation text as a string by integer clave.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IObservacionRepository
    {
        bool save(Observacion observacion, FolioObservacion folio);
        FolioObservacion getFolioActual();
        string getById(int clave);
    }
}
