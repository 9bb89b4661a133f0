/*
 * Declares saving VentaBriletec records and listing all of them.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IVentaBriletecRepository
    {
        bool save(VentaBriletec venta);
        IEnumerable<VentaBriletec> getAll();
    }
}
