/*
 * Declares a read of a SummaryMinveReport for one article key.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IMinveErpConsolidadoRepository
    {
        SummaryMinveReport getSummary(string CVE_ART);
    }
}
