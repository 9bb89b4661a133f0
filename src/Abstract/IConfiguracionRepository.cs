/*
 * Declares reading the Configuracion and writing it back through update, which returns a bool.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IConfiguracionRepository
    {
        bool update(Configuracion configuracion);

        Configuracion getConfiguracion();
    }
}
