/*
 * Builds a fresh DatabaseConfig with fixed values on each getConfig call; save accepts any
 * configuration, keeps nothing and reports true.
 */
using Model.Abstract;
using Model.Entities;

namespace Model.Mock
{
    public class MockDatabaseConfigRepository : IDatabaseConfigRepository
    {
        public DatabaseConfig getConfig()
        {
            var config = new DatabaseConfig()
            {
                Server = "dbserver.example",
                NameDb = "ERP_DIEZ",
                UserName = "sa",
                Password = "YOUR_PASSWORD",
                Numero = ""
            };

            return config;
        }

        public bool save(DatabaseConfig config)
        {
            return true;
        }
    }
}
