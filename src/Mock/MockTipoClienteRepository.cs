/*
 * In-memory ITipoClienteRepository seeded with six customer types in the public Tipos list;
 * getTipos returns that list and getTipoCliente searches it.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Mock
{
    public class MockTipoClienteRepository : ITipoClienteRepository
    {
        public MockTipoClienteRepository()
        {
            Tipos = new List<TipoCliente>();
            Tipos.Add(new TipoCliente() { Clave = 5, Clasf = "PUB", Descripcion = "PUBLICO" });
            Tipos.Add(new TipoCliente() { Clave = 2, Clasf = "ITA", Descripcion = "INTERAGENCIA" });
            Tipos.Add(new TipoCliente() { Clave = 1, Clasf = "PLAN", Descripcion = "PLANTA" });
            Tipos.Add(new TipoCliente() { Clave = 3, Clasf = "ITN", Descripcion = "INTERNO" });
            Tipos.Add(new TipoCliente() { Clave = 6, Clasf = "SEG", Descripcion = "ASEGURDORA" });
            Tipos.Add(new TipoCliente() { Clave = 7, Clasf = "FLOT", Descripcion = "FLOTILLA" });

        }
        public IEnumerable<TipoCliente> getTipos()
        {
            return Tipos;
        }

        public TipoCliente getTipoCliente(string descripcion)
        {
            // The argument is compared with Clasf, exactly and case-sensitively; null or empty
            // falls back to "PUB" (Clave 5), "ITA" gives Clave 2, and unknown text gives null.
            if (string.IsNullOrEmpty(descripcion)) {
                descripcion = "PUB";
            }
            var tipo = Tipos.Where(t => t.Clasf.Equals(descripcion)).FirstOrDefault();
            return tipo;
        }


        /// <summary>
        /// The list is settable, so replacing it changes what both lookups see.
        /// </summary>
        public List<TipoCliente> Tipos { get; set; }
    }
}
