/*
 * Declares a database access contract: open and close the connection, run SQL text with optional
 * parameter lists, and finish with commit or rollback.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Model.Abstract
{
    public interface ISqlConnectionDB
    {
        /// <summary>
        /// Rows are never returned from this method; each read reaches the caller through the read
        /// callback, which receives the IDataReader, and parameters defaults to null when omitted.
        /// </summary>
        void query(string sql, Action<IDataReader> read, List<IDataParameter> parameters = null);
        int nonQuery(string sql, List<IDataParameter> parameters = null);
        int nonQueryScalar(string sql, List<IDataParameter> parameters = null);
        bool commit();
        bool rollback();
        void close();
        void open();
    }
}
