/*
 * Declares XML handling for ClienteErp: save to a path, convert to an XML string, and two
 * conversions from a string back to a ClienteErp.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IDocumentClienteErpRepository
    {
        bool saveAsXml(ClienteErp cliente, string path);

        string convertToXml(ClienteErp cliente);

        ClienteErp xmlToObject(string xml);

        ClienteErp fileXmlToObject(string xml);
    }
}
