/*
 * Declares one read that returns the first ConfiguracionMInventarioRotativo record.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IConfiguracionMInventarioRotativoRepository
    {
        ConfiguracionMInventarioRotativo getFirst();
    }
}
