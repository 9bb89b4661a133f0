using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.ConcreteSae7
{
    /// <summary>
    /// Last folio of one series of an SAE folio table (FOLIOSC, FOLIOSF): the rows where TIP_DOC is
    /// the document type's letter and the extra condition, if any, holds.
    /// </summary>
    public abstract class SqlFolioSaeRepository
    {
        private ISqlConnectionDB connectionSql;
        private string nameTable;
        private string condition;

        protected SqlFolioSaeRepository(string nameTable, string condition, ISqlConnectionDB connectionSql)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
            this.nameTable = nameTable;
            this.condition = condition;
        }

        /// <summary>
        /// The TIP_DOC letter of the series.
        /// </summary>
        protected abstract char getTipDoc();

        /// <summary>
        /// The last folio used, not the next; 0 when the series has no row.
        /// </summary>
        protected int getUltDoc()
        {
            int ultDoc = 0;
            string query = string.Format("SELECT ULT_DOC FROM {0} WHERE TIP_DOC=@TIP_DOC{1}", FormatTableDatabase.getTableSae(nameTable), condition);
            connectionSql.query(query, (dataReader) =>
            {
                ultDoc = MyHelpers.parseToInt(dataReader, "ULT_DOC");
            }, getParameters());
            return ultDoc;
        }

        /// <summary>
        /// Stores numeroFolio as the last folio of the series and Fecha as its date; false when the
        /// series has no row.
        /// </summary>
        public bool updateFolio(int numeroFolio, DateTime Fecha)
        {
            string query = string.Format("UPDATE {0} SET ULT_DOC=@ULT_DOC,FECH_ULT_DOC=@FECH_ULT_DOC WHERE TIP_DOC=@TIP_DOC{1}", FormatTableDatabase.getTableSae(nameTable), condition);
            List<IDataParameter> parameters = getParameters();
            parameters.Add(new SqlParameter("@ULT_DOC", numeroFolio));
            parameters.Add(new SqlParameter("@FECH_ULT_DOC", Fecha));
            int affected = connectionSql.nonQuery(query, parameters);
            return affected >= 1;
        }

        private List<IDataParameter> getParameters()
        {
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@TIP_DOC", getTipDoc().ToString()));
            return parameters;
        }
    }
}
