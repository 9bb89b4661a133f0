/*
 * Reads the database server's current date and time with SELECT GETDATE(), opening its own
 * SqlConnectionDB instead of taking one from the caller.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Helpers;
using Model.Shared;
using System;

namespace Model.ConcreteSae7
{
    public class SqlDateServerRepository : IDateServerRepository
    {
        public DateTime? getDate()
        {
            DateTime? date;
            string query = queryGetDate();

            SqlConnectionDB connectionSql = new SqlConnectionDB();

            // Stays null if the callback never runs, and the nullable return passes that on to the
            // caller.
            date = null;
            connectionSql.query(query, (dataReader) =>
            {
                // The key must match the DateServer alias in queryGetDate.
                date = dataReader.parseToDate("DateServer");
            });

            return date;
        }

        private string queryGetDate()
        {
            string query = "SELECT GETDATE() AS DateServer";
                                  
            return query;
        }

    }
}
