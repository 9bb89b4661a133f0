/*
 * Declares saving a Session and updating it afterwards.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface ISessionRepository
    {
        bool save(Session sesion);
        bool update(Session sesion);
    }
}
