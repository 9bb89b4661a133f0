/*
 * Filters multi-warehouse report records in two ways. The first apply builds its result by
 * appending, from the full collection, the records that match each active criterion of a
 * FiltroInve: element type, key range, description text and existence. The key-range step can
 * replace whatever was gathered before it. The second apply narrows a list group by group through
 * grouped selections, keeping records that match any item of a group and passing the survivors on
 * to the next group. compareStr serves the key-range step.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Concrete
{
    public class AplicarFiltroInve
    {
        /// <summary>
        /// Every criterion reads the original collection, not the result so far, so the criteria
        /// combine as a union and a record matching two of them is added twice. If no criterion is
        /// active, the result is empty.
        /// </summary>
        public List<RegistroReporteMultialmacen> apply(List<RegistroReporteMultialmacen> collection, FiltroInve filtro)
        {
            List<RegistroReporteMultialmacen> result = new List<RegistroReporteMultialmacen>();

            if (filtro.IsSelectedProducto)
            {
                var element = collection.Where(i => i.TIPO_ELE == "P");

                int cantidad = element.Count();

                foreach (RegistroReporteMultialmacen producto in element)
                {
                    result.Add(producto);
                }
            }
            if (filtro.IsSelectedServicio)
            {
                var element = collection.Where(i => i.TIPO_ELE == "S");
                foreach (RegistroReporteMultialmacen producto in element)
                {
                    result.Add(producto);
                }
            }

            if (filtro.IsSelectedKit)
            {
                var element = collection.Where(i => i.TIPO_ELE == "K");
                foreach (RegistroReporteMultialmacen producto in element)
                {
                    result.Add(producto);
                }
            }
            // Both bounds must be non-empty. When at least one key falls in the range, the type
            // matches gathered above are dropped and the range matches take their place. When none
            // falls in the range, those type matches are kept.
            if (!string.IsNullOrEmpty(filtro.Desde) && !string.IsNullOrEmpty(filtro.Hasta))
            {
                var element = collection.Where(p => compareStr(p.CVE_ART, filtro));

                if (element.Count() > 0)
                {
                    result.Clear();
                }
                foreach (RegistroReporteMultialmacen producto in element)
                {
                    result.Add(producto);
                }
            }
            if (!string.IsNullOrEmpty(filtro.Descripcion))
            {
                // string.Contains is ordinal and case-sensitive, so "perno" does not match
                // "PERNO".
                var element = collection.Where(i => i.DESCR.Contains(filtro.Descripcion));

                foreach (RegistroReporteMultialmacen producto in element)
                {
                    result.Add(producto);
                }
            }
            if (filtro.Exist != null)
            {
                // The filter value is cast to float and compared for exact equality, with no
                // tolerance.
                var element = collection.Where(i => i.EXIST == (float)filtro.Exist);
                foreach (RegistroReporteMultialmacen producto in element)
                {
                    result.Add(producto);
                }
            }
            return result;
        }

        /// <summary>
        /// Within one group the item matches are joined, so items act as OR. Each group then works
        /// on the previous group's survivors, so groups act as AND. A group whose items match
        /// nothing, or whose description is not Lineas, Proveedores or Categorias, leaves the list
        /// as it was. Only the supplier key is trimmed before comparing.
        /// </summary>
        public List<RegistroReporteMultialmacen> apply(List<RegistroReporteMultialmacen> registros, List<RootItemSelectable> rootList)
        {
            List<RegistroReporteMultialmacen> lista_coleccion = registros;

            foreach (RootItemSelectable root in rootList)
            {
                List<RegistroReporteMultialmacen> new_lista_coleccion = new List<RegistroReporteMultialmacen>();
                List<RegistroReporteMultialmacen> lista_aux = null;
                foreach (ItemSelectable item in root.Items)
                {
                    if (root.Description.Equals("Lineas"))
                    {
                        lista_aux = lista_coleccion.Where(r => r.LIN_PROD.Equals(item.Description)).ToList();
                        new_lista_coleccion.AddRange(lista_aux);
                    }
                    if (root.Description.Equals("Proveedores"))
                    {
                        lista_aux = lista_coleccion.Where(r => r.CVE_PROV.Trim().Equals(item.Description)).ToList();
                        new_lista_coleccion.AddRange(lista_aux);
                    }
                    if (root.Description.Equals("Categorias"))
                    {
                        lista_aux = lista_coleccion.Where(r => r.CVE_PROVCAT.Equals(item.Description)).ToList();
                        new_lista_coleccion.AddRange(lista_aux);
                    }
                }
                if (new_lista_coleccion.Count > 0)
                {
                    lista_coleccion = new_lista_coleccion;
                }
            }


            return lista_coleccion;
        }

        /// <summary>
        /// The key and both bounds are parsed as integers, the range is inclusive, and text that
        /// does not parse counts as 0. With Desde "100" and Hasta "200", the keys "150" and "0150"
        /// pass. "A15" becomes 0 and fails unless Desde is 0 or less.
        /// </summary>
        private bool compareStr(string cveArt, FiltroInve filtro)
        {
            bool result = false;
            int cveArtInt = 0;
            int hastaInt = 0;
            int desdeInt = 0;
            int.TryParse(cveArt, out cveArtInt);
            int.TryParse(filtro.Hasta, out hastaInt);
            int.TryParse(filtro.Desde, out desdeInt);
            if (cveArtInt >= desdeInt && cveArtInt <= hastaInt)
            {
                result = true;
            }
            return result;
        }

    }
}
