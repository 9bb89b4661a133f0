/*
 * Declares reading and saving the DatabaseConfig; save reports success as a bool.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IDatabaseConfigRepository
    {
        DatabaseConfig getConfig();

        bool save(DatabaseConfig config);
    }
}
