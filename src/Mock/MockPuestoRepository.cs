/*
 * Provides five fixed job positions, three for CEDIS and two for a branch, each made from a single
 * text. getAll returns the list the constructor filled.
 */
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;

namespace Model.Mock
{
    public class MockPuestoRepository : IPuestoRepository
    {

        List<Puesto> Puestos;


        public MockPuestoRepository()
        {
            Puestos = new List<Puesto>();

            Puestos.Add(new Puesto("Cedis-Gerente de almacén"));
            Puestos.Add(new Puesto("Cedis-Administrativo"));
            Puestos.Add(new Puesto("Cedis-Compras"));
            Puestos.Add(new Puesto("Sucursal-Gerente"));
            Puestos.Add(new Puesto("Sucursal-Auxiliar Administrativo"));

        }

        public IEnumerable<Puesto> getAll()
        {
            return Puestos;
        }
    }
}
