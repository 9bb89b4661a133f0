using Model.Abstract;
using Model.Entities;

namespace Model.ConcreteSae7
{
    /// <summary>
    /// Last folio of a sales document series in the SAE FOLIOSF table: the row of TIP_DOC (the
    /// TipoDocumento's letter) in the standard series 'STAND.', whose documents carry no series prefix.
    /// </summary>
    public class SqlFOLIOSFRepository : SqlFolioSaeRepository, IFOLIOSFRepository
    {
        public TipoDocumentoFolioFactura TipoDocumento { get; set; }

        public SqlFOLIOSFRepository(TipoDocumentoFolioFactura tipoDocumento, ISqlConnectionDB connectionSql = null)
            : base("FOLIOSF", " AND SERIE='STAND.'", connectionSql)
        {
            this.TipoDocumento = tipoDocumento;
        }

        protected override char getTipDoc()
        {
            return (char)TipoDocumento;
        }

        /// <summary>
        /// The last folio used, not the next; ULT_DOC stays 0 when the series has no row.
        /// </summary>
        public FOLIOSF getUltimoFolio()
        {
            FOLIOSF folio = new FOLIOSF();
            folio.ULT_DOC = getUltDoc();
            return folio;
        }
    }
}
