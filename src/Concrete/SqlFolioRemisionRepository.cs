/*
 * Reads and sets the last used folio for the FOLIOSF row with TIP_DOC 'R' and SERIE 'STAND.'.
 * getUltimoFolio returns the stored ULT_DOC. updateFolio writes a value chosen by the caller
 * together with the current date, formatted by MyHelpers.toFormatSAE.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;

namespace Model.Concrete
{
    public class SqlFolioRemisionRepository : IFolioRemisionRepository
    {
        private ISqlConnectionDB connectionSql = null;

        public SqlFolioRemisionRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// If no row matches, NumeroFolio keeps its FolioRemision default. If several rows match,
        /// the last one read wins.
        /// </summary>
        public FolioRemision getUltimoFolio()
        {
            FolioRemision folio = new FolioRemision();
            string query = createQuery();
            connectionSql.query(query, dataReader =>
            {
                folio.NumeroFolio = MyHelpers.parseToInt(dataReader, "ULT_DOC", 0);
            });
            return folio;
        }

        /// <summary>
        /// Stores numeroFolio exactly as given, without adding one. Returns true when at least one
        /// row changed.
        /// </summary>
        public bool updateFolio(int numeroFolio)
        {
            bool isSave = false;
            string query = createUpdateQuery(numeroFolio);
            int affectedRows = connectionSql.nonQuery(query);
            isSave = affectedRows >= 1;

            return isSave;
        }

        private string createQuery()
        {
            string tabla = FormatTableDatabase.getTableSae("FOLIOSF");
            string query = String.Format("SELECT ULT_DOC FROM {0} WHERE TIP_DOC='R' AND SERIE='STAND.'", tabla);
            return query;
        }
        /// <summary>
        /// The folio number and the date of the call are formatted straight into the statement
        /// text.
        /// </summary>
        private string createUpdateQuery(int numeroFolio)
        {
            string tabla = FormatTableDatabase.getTableSae("FOLIOSF");
            string fechaUltimaMod = MyHelpers.toFormatSAE(DateTime.Now);
            string query = String.Format("UPDATE {0} SET ULT_DOC={1},FECH_ULT_DOC='{2}' WHERE TIP_DOC='R' AND SERIE='STAND.'",tabla, numeroFolio, fechaUltimaMod);
            return query;
        }
    }
}
