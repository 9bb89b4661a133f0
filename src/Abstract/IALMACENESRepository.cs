/*
 * Declares reads of ALMACENES records: all of them, or one chosen by an integer key.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IALMACENESRepository
    {
        IEnumerable<ALMACENES> getAlmacenes();
        ALMACENES getBy(int claveAlmacenActual);
    }
}
