/*
 * Declares fetching the ProveedorFamilia linked to an article key.
 */
using Model.Entities;
namespace Model.Abstract
{
    public interface IProveedorFamiliaRepository
    {
        ProveedorFamilia getBy(string claveArt);
    }
}
