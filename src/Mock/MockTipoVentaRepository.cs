/*
 * In-memory ITipoVentaRepository seeded with seven sale types keyed 1 to 7 in the public Tipos
 * list, which getTipos returns and getTipoVenta searches.
 */
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Model.Mock
{
    public class MockTipoVentaRepository : ITipoVentaRepository
    {
        public MockTipoVentaRepository()
        {
            Tipos = new List<TipoVenta>();
            Tipos.Add(new TipoVenta() { Clave = 1, Descripcion = "GARANTIA" });
            Tipos.Add(new TipoVenta() { Clave = 2, Descripcion = "INTERAGENCIA" });
            Tipos.Add(new TipoVenta() { Clave = 3, Descripcion = "INTERNOS" });
            Tipos.Add(new TipoVenta() { Clave = 4, Descripcion = "CAMPAÑA" });
            Tipos.Add(new TipoVenta() { Clave = 5, Descripcion = "PUBLICO" });
            Tipos.Add(new TipoVenta() { Clave = 6, Descripcion = "SEGURO" });
            Tipos.Add(new TipoVenta() { Clave = 7, Descripcion = "FLOTILLA" });

        }
        public IEnumerable<TipoVenta> getTipos()
        {
            return Tipos;
        }

        public TipoVenta getTipoVenta(int clave)
        {
            // Takes the first entry whose Clave equals clave, so 4 gives CAMPAÑA; a key outside
            // the list returns null.
            var tipo = Tipos.Where(t => t.Clave==clave).FirstOrDefault();
            return tipo;
        }

        /// <summary>
        /// The list is settable, and a replacement list is what both methods then read.
        /// </summary>
        public List<TipoVenta> Tipos { get; set; }
    }
}
