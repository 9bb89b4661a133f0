/*
 * Records and checks dates in the HistorialRemisiones table of the ERP database. isSave counts the
 * rows whose Fecha equals a date, and save inserts a record's Fecha. Both format the date with
 * MyHelpers.toFormatSAE, so they agree on how a date is stored. Each call opens its own
 * SqlConnectionDB.
 */
using System;

using Model.Entities;
using Model.Helpers;
using Model.Shared;
using Model.Abstract;

namespace Model.Concrete
{
    public class SqlHistorialRemisionesRepository : IHistorialRemisionesRepository
    {
        /// <summary>
        /// Returns true when the count is one or more, and false for zero or when no row comes
        /// back.
        /// </summary>
        public bool isSave(DateTime today)
        {
            bool save = false;
            string query = querySearchRegister(today);
            SqlConnectionDB connectionDB = new SqlConnectionDB();
            connectionDB.query(query, dataReader =>
            {
                int count = MyHelpers.parseToInt(dataReader, "count", 0);
                if (count >= 1)
                {
                    save = true;
                }
            });
            return save;
        }
        /// <summary>
        /// Inserts without checking for an existing row for the same date. isSave is the call that
        /// tells whether one is already there.
        /// </summary>
        public bool save(RegistroHistorialRemisiones registro)
        {
            bool isSave = false;
            string query = queryInsert(registro);
            SqlConnectionDB connectionDB = new SqlConnectionDB();
            int affectedRows = connectionDB.nonQuery(query);
            isSave = affectedRows >= 1;
            return isSave;
        }
        private String queryInsert(RegistroHistorialRemisiones registro)
        {
            string tabla = FormatTableDatabase.getTableErp("HistorialRemisiones");
            string query = String.Format("INSERT INTO {0}(Fecha) VALUES('{1}')", tabla,MyHelpers.toFormatSAE(registro.Fecha));
            return query;
        }
        private String querySearchRegister(DateTime fecha)
        {
            string tabla = FormatTableDatabase.getTableErp("HistorialRemisiones");
            string query = String.Format("SELECT COUNT(*) AS count FROM {0} WHERE Fecha = '{1}'", tabla, MyHelpers.toFormatSAE(fecha));
            return query;
        }
    }
}
