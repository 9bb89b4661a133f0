/*
 * Returns a new ConfiguracionMInventarioRotativo with default values on every getFirst call;
 * nothing is stored.
 */
using Model.Abstract;
using Model.Entities;

namespace Model.Mock
{
    public class MockConfiguracionMInventarioRotativoRepository : IConfiguracionMInventarioRotativoRepository
    {
        public ConfiguracionMInventarioRotativo getFirst()
        {
            var config = new ConfiguracionMInventarioRotativo();
			return config;
        }
    }
}
