/*
 * Declares per-article updates of month figures, plus a read of the month-one value as a float.
 */
namespace Model.Abstract
{
    public interface IEstVentasRefaccionesRepository
    {
        bool updateCantMes(string cveArt, float mes);

        bool updateAll(string cveArt);

        float getMes1(string cveArt);
    }
}
