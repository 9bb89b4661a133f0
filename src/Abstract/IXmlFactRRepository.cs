/*
 * Declares a single boolean-returning save for XmlFactR records.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IXmlFactRRepository
    {
        bool save(XmlFactR remision);
    }
}
