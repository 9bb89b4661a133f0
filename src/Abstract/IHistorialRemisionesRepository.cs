/*
 * Declares saving a RegistroHistorialRemisiones entry and checking whether one is saved for a
 * given date.
 */
using Model.Entities;
using System;

namespace Model.Abstract
{
    public interface IHistorialRemisionesRepository
    {
        bool save(RegistroHistorialRemisiones registro);

        bool isSave(DateTime today);
    }
}
