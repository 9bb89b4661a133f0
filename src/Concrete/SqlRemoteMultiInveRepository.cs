using Model.Abstract;
using Model.Shared;

namespace Model.Concrete
{
    /// <summary>
    /// SqlMultiInveRepository on the linked (main-office) ERP: same per-warehouse stock tables and
    /// statements, names from FormatTableDatabase.getLinkedTableErp.
    /// </summary>
    public class SqlRemoteMultiInveRepository : SqlMultiInveRepository
    {
        public SqlRemoteMultiInveRepository(ISqlConnectionDB connectionSql = null) : base(connectionSql)
        {
        }

        protected override string getTable(string table)
        {
            return FormatTableDatabase.getLinkedTableErp(table);
        }
    }
}
