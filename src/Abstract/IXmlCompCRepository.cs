/*
 * Declares a single boolean-returning save for XmlCompC records.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IXmlCompCRepository
    {
        bool save(XmlCompC compra);
    }
}
