/*
 * Declares LineaProducto catalog access: a listing of all lines, a save, an existence check, and a
 * lookup by line string.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface ILineaProductoRepository
    {
        IEnumerable<LineaProducto> search();

        bool save(LineaProducto linea);

        bool exist(string linea);

        LineaProducto getLineaBy(string linea);
    }
}
