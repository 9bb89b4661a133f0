/*
 * Declares a single boolean-returning save for XmlFactD records.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IXmlFactDRepository
    {
        bool save(XmlFactD devolucion);
    }
}
