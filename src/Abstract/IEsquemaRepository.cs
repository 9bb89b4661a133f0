/*
 * Declares reads of Esquema records: all of them, one for a product key or for an esquema key, and
 * an existence check.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IEsquemaRepository
    {
        IEnumerable<Esquema> getEsquemas();

        Esquema getByProducto(string clave);

        Esquema getByEsquema(string claveEsquema);

        bool exist(string claveEsquema);
    }
}
