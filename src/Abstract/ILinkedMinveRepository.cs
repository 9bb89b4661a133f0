/*
 * Declares per-warehouse replication: read the last replicated movement number, which is nullable,
 * and replicate from a given number.
 */
using Model.Entities;
using System;

namespace Model.Abstract
{
    public interface ILinkedMinveRepository
    {
        Nullable<int> lastNumMovReplicado(int almacen);

        bool replicar(int almacen, int lastNumMov);
    }
}
