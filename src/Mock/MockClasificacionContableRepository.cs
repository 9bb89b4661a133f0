/*
 * Serves a fixed list of accounting classifications that the constructor builds from the
 * one-letter codes G, D, O and S; getAll returns that same list.
 */
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;

namespace Model.Mock
{
    public class MockClasificacionContableRepository : IClasificacionContableRepository
    {


        List<ClasificacionContable> clasificaciones;

        public MockClasificacionContableRepository()
        {
            clasificaciones = new List<ClasificacionContable>();

            // getAll yields the entries in this insertion order.
            clasificaciones.Add(new ClasificacionContable("G"));
            clasificaciones.Add(new ClasificacionContable("D"));
            clasificaciones.Add(new ClasificacionContable("O"));
            clasificaciones.Add(new ClasificacionContable("S"));
        }

        public IEnumerable<ClasificacionContable> getAll()
        {
            return clasificaciones;
        }
    }
}
