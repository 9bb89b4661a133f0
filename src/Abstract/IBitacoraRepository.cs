/*
 * Declares reads of RegistroBitacora entries, either all of them or those that match an
 * ActividadesERP value.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IBitacoraRepository
    {
        IEnumerable<RegistroBitacora> getAll();
        IEnumerable<RegistroBitacora> getByClaveActividad(ActividadesERP actividades);
    }
}
