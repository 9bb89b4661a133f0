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
    public class SqlFOLIOSCRepository : SqlFolioSaeRepository, IFOLIOSCRepository
    {
        public TipoDocumentoFolio TipoDocumento { get; set; }

        public SqlFOLIOSCRepository(TipoDocumentoFolio tipoDocumento, ISqlConnectionDB connectionSql = null)
            : base("FOLIOSC", "", connectionSql)
        {
            this.TipoDocumento = tipoDocumento;
        }

        protected override char getTipDoc()
        {
            return (char)TipoDocumento;
        }

        /// <summary>
        /// The last folio used, not the next; NumeroFolio stays 0 when the series has no row.
        /// </summary>
        public FolioC getUltimoFolio()
        {
            FolioC folio = new FolioC();
            folio.NumeroFolio = getUltDoc();
            return folio;
        }
    }
}
