/*
 * Declares saving an OBS_DOCF observation and reading one back by integer id.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IOBS_DOCFRepository
    {
        bool Save(OBS_DOCF observacion);
        OBS_DOCF getBy(int id);
    }
}
