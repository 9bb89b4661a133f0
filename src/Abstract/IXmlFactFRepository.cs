/*
 * Declares a single boolean-returning save for XmlFactF records.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IXmlFactFRepository
    {
        bool save(XmlFactF remision);
    }
}
