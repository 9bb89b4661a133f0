/*
 * Returns the given SQL text exactly as it was passed in.
 */
using System;
using System.Linq;

namespace Model.Concrete
{
    public class ConvertQuerySae30
    {
        public static string convert(string sql)
        {
            if (sql.Contains("SAE30"))
            {
            }
            return sql;
        }

    }
}
