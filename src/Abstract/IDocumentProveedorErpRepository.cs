/*
 * Declares XML handling for ProveedorErp: save to a path, convert to an XML string, and two
 * conversions from a string back to a ProveedorErp.
 */
using Model.Entities;

namespace Model.Abstract
{
    public interface IDocumentProveedorErpRepository
    {
        bool saveAsXml(ProveedorErp proveedor, string path);

        string convertToXml(ProveedorErp proveedor);

        ProveedorErp xmlToObject(string xml);

        ProveedorErp fileXmlToObject(string xml);
    }
}
