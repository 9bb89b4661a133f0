/*
 * Declares a single-record settings store: read the first record, check that one exists, save a
 * new one, or update it.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IConfiguracionModuloTraspasosRepository
    {
        ConfiguracionModuloTraspasos getFirst();

        bool update(ConfiguracionModuloTraspasos config);

        bool exist();

        bool save(ConfiguracionModuloTraspasos config);
    }
}
