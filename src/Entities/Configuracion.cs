/*
 * Ties every settings section to one root, with each property holding its own instance from the
 * start, so a fresh Configuracion can be read or filled section by section without null checks; a
 * caller that assigns null through a public setter loses that guarantee.
 */
namespace Model.Entities
{
    /// <summary>
    /// The settings row of datos_empresa. Every nested section is created here, because the
    /// repository writes into them without creating them.
    /// </summary>
    public class Configuracion
    {
        public Configuracion()
        {
            DatosEmpresa = new DatosEmpresa();
            Porys = new Porys();
            SAE = new DatabaseConfig();
            // Each database setting gets its own DatabaseConfig, so filling SAE leaves LINKED_ERP
            // and BRILETEC untouched.
            LINKED_ERP = new DatabaseConfig();
            BRILETEC = new DatabaseConfig();
            COI = new DatabaseConfigCOI();
            Sucursales = new Sucursales();
            ConfiguracionRvu = new ConfiguracionRVU();
            ConfiguracionProvClie = new ConfiguracionProvClie();
            ConfiguracionMultialmacen = new ConfiguracionMultialmacen();
        }

        public DatosEmpresa DatosEmpresa { get; set; }
        public Porys Porys { get; set; }
        public DatabaseConfig SAE { get; set; }
        public DatabaseConfig LINKED_ERP { get; set; }
        public DatabaseConfig BRILETEC { get; set; }
        public DatabaseConfigCOI COI { get; set; }
        public Sucursales Sucursales { get; set; }
        public ConfiguracionRVU ConfiguracionRvu { get; set; }
        public ConfiguracionProvClie ConfiguracionProvClie { get; set; }
        public ConfiguracionMultialmacen ConfiguracionMultialmacen { get; set; }
    }
}
