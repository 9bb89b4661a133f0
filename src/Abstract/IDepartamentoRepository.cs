/*
 * Declares one read that returns all Departamento records as a sequence.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IDepartamentoRepository
    {
        IEnumerable<Departamento> getDepartamentos();
    }
}
