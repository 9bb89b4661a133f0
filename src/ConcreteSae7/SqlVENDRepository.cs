/*
 * Reads seller rows from the SAE VEND table into VEND objects, either one by key or all of them.
 * Both reads open a new SqlConnectionDB on each call and share readVend, which copies the same
 * eight columns, so a column change there affects both reads.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;

namespace Model.ConcreteSae7
{
    public class SqlVENDRepository : IVENDRepository
    {
        public VEND getByClave(string clave)
        {
            VEND Vend = null;
            // A null or empty key skips the query entirely and returns null.
            if (!String.IsNullOrEmpty(clave)) {
                string sql = getQuery(clave);
                SqlConnectionDB connectionDB = new SqlConnectionDB();
                connectionDB.query(sql, delegate(IDataReader dataReader)
                {
                    // The object is created inside the delegate, so Vend stays null when no row
                    // matches; TOP 1 keeps the match to at most one row.
                    Vend = new VEND();
                    readVend(Vend, dataReader);

                }, null);
            }
            return Vend;
        }

        public IEnumerable<VEND> getAll()
        {
            string sql = getQuery();
            List<VEND> vendors = new List<VEND>();
            SqlConnectionDB connectionDB = new SqlConnectionDB();
            // This adds one VEND per returned row; with no rows the result is an empty list, never
            // null.
            connectionDB.query(sql, delegate(IDataReader dataReader)
            {
                VEND vendedor = new VEND();
                readVend(vendedor, dataReader);
                vendors.Add(vendedor);

            }, null);

            return vendors;
        }

        void readVend(VEND vend, IDataReader dataReader)
        {
            vend.CVE_VEND = MyHelpers.parseToString(dataReader, "CVE_VEND");
            vend.STATUS = MyHelpers.parseToString(dataReader, "STATUS");
            vend.NOMBRE = MyHelpers.parseToString(dataReader, "NOMBRE");
            vend.COMI = MyHelpers.parseToFloat(dataReader, "COMI", 0);
            vend.CLASIFIC = MyHelpers.parseToString(dataReader, "CLASIFIC");
            vend.CORREOE = MyHelpers.parseToString(dataReader, "CORREOE");
            vend.UUID = MyHelpers.parseToString(dataReader, "UUID");
            vend.VERSION_SINC = MyHelpers.parseToDate(dataReader, "VERSION_SINC");
        }

        private string getQuery(string clave)
        {
            string tableVendedores = FormatTableDatabase.getTableSae("VEND");
            // The key is trimmed on both ends and the column only on the left, so a stored ' 7'
            // matches a key of '7 '. Single quotes are doubled, so A'B becomes A''B.
            string query = string.Format("SELECT TOP 1 * FROM {0} WHERE LTRIM(CVE_VEND)='{1}'", tableVendedores, clave.Trim().Replace("'", "''"));
            return query;
        }

        private string getQuery()
        {
            string tableVendedores = FormatTableDatabase.getTableSae("VEND");
            string query = string.Format("SELECT * FROM {0}", tableVendedores);
            return query;
        }
    }
}
