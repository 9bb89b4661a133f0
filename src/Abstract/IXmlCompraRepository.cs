/*
 * Declares fetching an XmlCompra by its string clave.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IXmlCompraRepository
    {
        XmlCompra getCompraBy(string clave);
    }
}
