/*
 * Declares Sepomex place lookups as a narrowing chain: estados, then municipios of an estado,
 * ciudades of an estado and municipio, colonias adding a ciudad, and codigos postales.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface ISepomexRepository
    {
        IEnumerable<Sepomex> getEstados();
        IEnumerable<Sepomex> getMunicipios(string estado);
        IEnumerable<Sepomex> getCiudades(string estado, string municipio);
        IEnumerable<Sepomex> getColonias(string estado, string municipio, string ciudad);
        /// <summary>
        /// Unlike getColonias, this takes no ciudad; the colonia is located by estado and municipio
        /// alone.
        /// </summary>
        IEnumerable<Sepomex> getCodigosPostales(string estado, string municipio, string colonia);
    }
}
