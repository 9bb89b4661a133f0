/*
 * Declares listing every TIPO_TERCERO type.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface ITIPO_TERCERORepository
    {
        IEnumerable<TIPO_TERCERO> getTipos();
    }
}
