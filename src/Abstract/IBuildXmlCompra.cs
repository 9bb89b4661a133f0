/*
 * Declares a single Build call that takes an XmlCompra and a full name string and returns success
 * as a bool.
 */
using Model.Entities;
using System.Xml.Serialization;

namespace Model.Abstract
{
    public interface IBuildXmlCompra
    {
        bool Build(XmlCompra xml, string fullName);
    }
}
