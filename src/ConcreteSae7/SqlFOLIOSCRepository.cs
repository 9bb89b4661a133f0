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
    /// Last folio of a purchase document series in the SAE FOLIOSC table: the row whose TIP_DOC is
    /// the TipoDocumento's letter ('o' order, 'c' purchase, 'd' return), as SqlFolioOrdenCompraRepository reads it.
    /// </summary>
    public class SqlFOLIOSCRepository : IFOLIOSCRepository
    {
        private ISqlConnectionDB connectionSql;

        public TipoDocumentoFolio TipoDocumento { get; set; }

        public SqlFOLIOSCRepository(TipoDocumentoFolio tipoDocumento, ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
            this.TipoDocumento = tipoDocumento;
        }

        /// <summary>
        /// The last folio used, not the next; NumeroFolio stays 0 when the series has no row.
        /// </summary>
        public FolioC getUltimoFolio()
        {
            FolioC folio = new FolioC();
            string query = string.Format("SELECT ULT_DOC FROM {0} WHERE TIP_DOC=@TIP_DOC", FormatTableDatabase.getTableSae("FOLIOSC"));
            connectionSql.query(query, (dataReader) =>
            {
                folio.NumeroFolio = MyHelpers.parseToInt(dataReader, "ULT_DOC");
            }, getParameters());
            return folio;
        }

        /// <summary>
        /// Stores numeroFolio as the last folio of the series and Fecha as its date; false when the
        /// series has no row.
        /// </summary>
        public bool updateFolio(int numeroFolio, DateTime Fecha)
        {
            string query = string.Format("UPDATE {0} SET ULT_DOC=@ULT_DOC,FECH_ULT_DOC=@FECH_ULT_DOC WHERE TIP_DOC=@TIP_DOC", FormatTableDatabase.getTableSae("FOLIOSC"));
            List<IDataParameter> parameters = getParameters();
            parameters.Add(new SqlParameter("@ULT_DOC", numeroFolio));
            parameters.Add(new SqlParameter("@FECH_ULT_DOC", Fecha));
            int affected = connectionSql.nonQuery(query, parameters);
            return affected >= 1;
        }

        private List<IDataParameter> getParameters()
        {
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@TIP_DOC", ((char)TipoDocumento).ToString()));
            return parameters;
        }
    }
}
