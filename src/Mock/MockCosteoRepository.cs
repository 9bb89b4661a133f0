/*
 * Lists four costing methods, each built from a name and a one-letter code (UEPS U, PEPS E,
 * Promedio P, Estandar S); getAll returns the list the constructor filled.
 */
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;

namespace Model.Mock
{
    public class MockCosteoRepository : ICosteoRepository
    {
        List<Costeo> costeos;
        
        public MockCosteoRepository()
        {
            costeos = new List<Costeo>();

            costeos.Add(new Costeo("UEPS", "U"));
            costeos.Add(new Costeo("PEPS", "E"));
            costeos.Add(new Costeo("Promedio", "P"));
            costeos.Add(new Costeo("Estandar", "S"));
        }

        public IEnumerable<Costeo> getAll()
        {
            return costeos;
        }
    }
}
