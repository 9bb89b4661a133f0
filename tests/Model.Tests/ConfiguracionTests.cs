/*
 * Checks two configuration stores against the shared test databases: the XML file that points the
 * library at the ERP database, and the company settings row. Each test changes values, reads them
 * back with a fresh call, and restores what it changed in a finally block. The restore matters
 * because every class in the "db" collection shares one fixture and the one static config path.
 */
using System.IO;
using Model.Concrete;
using Model.Entities;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class ConfiguracionTests
    {
        private readonly DatabaseFixture db;

        public ConfiguracionTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void XmlConfigIsSavedAndReadBack()
        {
            // The fixture's path is kept so that later tests in the collection still read the file
            // the fixture wrote.
            string path = AppConfig.PathConfigDbErp;
            string copy = Path.Combine(db.DataDir, "copy.xml");
            try
            {
                var repository = new XmlDatabaseConfigRepository();
                DatabaseConfig config = repository.getConfig();
                // The path is switched after the first read. The config therefore comes from the
                // fixture's file, while the save and the second read go through copy.xml.
                AppConfig.PathConfigDbErp = copy;
                config.Password = "otra";
                Assert.True(repository.save(config));
                DatabaseConfig read = repository.getConfig();
                Assert.Equal("127.0.0.1," + db.Port, read.Server);
                Assert.Equal(DatabaseFixture.Erp, read.NameDb);
                Assert.Equal("otra", read.Password);
                Assert.Equal("01", read.Numero);
            }
            finally
            {
                AppConfig.PathConfigDbErp = path;
            }
        }

        [Fact]
        public void CompanySettingsAreReadAndUpdated()
        {
            var repository = new SqlConfiguracionRepository();
            Configuracion configuracion = repository.getConfiguracion();
            Assert.Equal(DatabaseFixture.Sae, configuracion.SAE.NameDb);
            Assert.Equal("01", configuracion.SAE.Numero);
            Assert.Equal(DatabaseFixture.LinkedSae, configuracion.LINKED_ERP.NameDb2);
            Assert.Equal("00", configuracion.COI.EMPRESA_COI);
            Assert.False(configuracion.ConfiguracionMultialmacen.IsMultialmacenActivado);

            // The name is kept for the restore; multialmacen is put back to false, matching the
            // fixture's MultialmacenActivado 0.
            string nombre = configuracion.DatosEmpresa.Nombre;
            try
            {
                configuracion.DatosEmpresa.Nombre = "Comercial del Norte";
                configuracion.ConfiguracionMultialmacen.IsMultialmacenActivado = true;
                repository.update(configuracion);
                Configuracion read = repository.getConfiguracion();
                Assert.Equal("Comercial del Norte", read.DatosEmpresa.Nombre);
                Assert.True(read.ConfiguracionMultialmacen.IsMultialmacenActivado);
                // Fields the test did not touch must survive the update unchanged.
                Assert.Equal("00", read.COI.EMPRESA_COI);
                Assert.Equal(DatabaseFixture.Sae, read.SAE.NameDb);
            }
            finally
            {
                configuracion.DatosEmpresa.Nombre = nombre;
                configuracion.ConfiguracionMultialmacen.IsMultialmacenActivado = false;
                repository.update(configuracion);
            }
        }
    }
}
