using Model.Entities;

namespace Model.Abstract
{
    public interface ICUEN_DETRepository
    {
        bool save(CUEN_DET cuenDet);

        /// <summary>
        /// Deletes the customer's detail rows of the document DOCTO against the reference REFER.
        /// </summary>
        bool delete(CUEN_DET cuenDet);

        /// <summary>
        /// Counts detail rows that match the reference and the customer key.
        /// </summary>
        int countRegistros(string refer, string cveClie);
    }
}
