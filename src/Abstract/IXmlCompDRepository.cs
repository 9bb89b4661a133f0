/*
 * Declares a single boolean-returning save for XmlCompD records.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IXmlCompDRepository
    {
        bool save(XmlCompD devolucion);
    }
}
