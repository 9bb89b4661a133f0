/*
 * Reads tax schemes from the SAE table IMPU. The two getBy overloads each build a SELECT and pass
 * it to getOne, which returns the last row read, or null when there is none; getAll collects every
 * row. Each row is mapped by readImpu, which copies four tax rates and their four IMPnAPLICA
 * values and no other column, so the returned objects carry no scheme key.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.ConcreteSae7
{
    /// <summary>
    /// Tax schemes of the SAE IMPU table, by scheme key or by the scheme of an article (INVE.CVE_ESQIMPU).
    /// </summary>
    public class SqlIMPURepository : IIMPURepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null argument, which is the default, makes a new SqlConnectionDB.
        /// </summary>
        public SqlIMPURepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Null when the scheme does not exist.
        /// </summary>
        public IMPU getBy(int cve_esqimpu)
        {
            string query = string.Format("SELECT * FROM {0} WHERE CVE_ESQIMPU=@CVE_ESQIMPU", FormatTableDatabase.getTableSae("IMPU"));
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_ESQIMPU", cve_esqimpu));
            return getOne(query, parameters);
        }

        /// <summary>
        /// The scheme of the article; null when the article or its scheme does not exist.
        /// </summary>
        public IMPU getBy(string cve_art)
        {
            // The subquery takes the scheme key from the article's row in INVE. An unknown article
            // gives no key, so no scheme comes back and getOne returns null.
            string query = string.Format("SELECT * FROM {0} WHERE CVE_ESQIMPU IN (SELECT CVE_ESQIMPU FROM {1} WHERE CVE_ART=@CVE_ART)",
                FormatTableDatabase.getTableSae("IMPU"), FormatTableDatabase.getTableSae("INVE"));
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_ART", cve_art));
            return getOne(query, parameters);
        }

        public IEnumerable<IMPU> getAll()
        {
            List<IMPU> list = new List<IMPU>();
            string query = string.Format("SELECT * FROM {0}", FormatTableDatabase.getTableSae("IMPU"));
            connectionSql.query(query, (dataReader) =>
            {
                list.Add(readImpu(dataReader));
            });
            return list;
        }

        private IMPU getOne(string query, List<IDataParameter> parameters)
        {
            // Starts null and is replaced for each row read. No row leaves it null, and with
            // several rows the last one read wins.
            IMPU impu = null;
            connectionSql.query(query, (dataReader) =>
            {
                impu = readImpu(dataReader);
            }, parameters);
            return impu;
        }

        private IMPU readImpu(IDataReader dataReader)
        {
            IMPU impu = new IMPU();
            // The rates are read as floats and the IMPnAPLICA values as integers.
            impu.IMPUESTO1 = MyHelpers.parseToFloat(dataReader, "IMPUESTO1");
            impu.IMPUESTO2 = MyHelpers.parseToFloat(dataReader, "IMPUESTO2");
            impu.IMPUESTO3 = MyHelpers.parseToFloat(dataReader, "IMPUESTO3");
            impu.IMPUESTO4 = MyHelpers.parseToFloat(dataReader, "IMPUESTO4");
            impu.IMP1APLICA = MyHelpers.parseToInt(dataReader, "IMP1APLICA");
            impu.IMP2APLICA = MyHelpers.parseToInt(dataReader, "IMP2APLICA");
            impu.IMP3APLICA = MyHelpers.parseToInt(dataReader, "IMP3APLICA");
            impu.IMP4APLICA = MyHelpers.parseToInt(dataReader, "IMP4APLICA");
            return impu;
        }
    }
}
