using Model.Abstract;
using Model.ConcreteSae7;

namespace Model.Concrete
{
    /// <summary>
    /// The ERP's own kardex (MINVEERP): the same movements and queries as the SAE kardex, where the
    /// movements received from the branches are stored.
    /// </summary>
    public class SqlMinveErpRepository : SqlKardexSae7Repository
    {
        public SqlMinveErpRepository(ISqlConnectionDB connectionSql = null) : base(connectionSql)
        {
        }

        protected override string getTable()
        {
            return FormatTableDatabase.getTableErp("MINVEERP");
        }
    }
}
