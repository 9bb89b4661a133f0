/*
 * Keeps three sample accounts in a public list and lets callers fetch either all of them or those
 * whose account number contains a given text.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Mock
{
    public class MockCuentaCOIRepository : ICuentaCOIRepository
    {

        public List<CuentaCOI> cuentas;

        public MockCuentaCOIRepository()
        {

            cuentas = new List<CuentaCOI>();

            cuentas.Add(new CuentaCOI()
            {
                 Nombre = "Prueba1",
                Num_cta = "0123456789A"

            });

            cuentas.Add(new CuentaCOI()
            {
                Nombre = "Prueba2",
                Num_cta = "0123456789B"

            });

            cuentas.Add(new CuentaCOI()
            {
                Nombre = "Prueba3",
                Num_cta = "0123456789C"

            });
        }

        public IEnumerable<CuentaCOI> getCuentas()
        {
            return cuentas;
        }

        public IEnumerable<CuentaCOI> getCuentasByFilter(string filter)
        {
            // Contains is an ordinal, case-sensitive substring test, and a null filter throws. For
            // example, "9A" matches only Prueba1, while "0123" matches all three. The result is a
            // new list, separate from cuentas.
            List < CuentaCOI > list =  cuentas.Where(c => c.Num_cta.Contains(filter)).ToList();

            return list;
        }
    }
}
