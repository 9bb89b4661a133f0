/*
 * Declares reads of IMPU records: by integer esquema key, by article key string, or all of them.
 */
using System.Collections.Generic;
using Model.Entities;

namespace Model.Abstract
{
    public interface IIMPURepository
    {
        IMPU getBy(int cve_esqimpu);

        IMPU getBy(string cve_art);

        IEnumerable<IMPU> getAll();
    }
}
