/*
 * Holds the menu modules of three dashboards (CEDIS, sucursal and consolidado), each with a
 * numeric tag from 1 to 27 that is unique across the list. getTag finds a module's tag from its
 * dashboard and name. The three getModulos methods each return the modules of one dashboard, in
 * insertion order.
 */
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Model.Mock
{
    public class MockModuloRepository : IModuloRepository
    {

        List<Modulo> modulos;

        public MockModuloRepository()
        {

            modulos = new List<Modulo>();

            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Alta de producto", 1));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Orden de compra", 2));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Cambio de precio", 3));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Linea de producto", 4));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Contabilidad(Porys)", 5));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Proveedores y clientes", 6));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Bup", 7));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Reporte Multialmacen", 8));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Traspasos", 9));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Compras", 10));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Ventas", 11));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Reparticion Mercancia", 12));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Reporte Compras Sae", 13));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Rvu Consolidado", 14));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_CEDIS, "Catalogo de mayoristas", 15));

            // Names repeat across dashboards with different tags: "Compras" is 10 under CEDIS and
            // 21 under sucursal. Lookups must therefore give the dashboard as well as the name.
            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Reporte Compras Sae", 16));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Exportar Inventario", 17));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Rvu", 18));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Venta Briletec", 19));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Existencias y costos", 20));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Compras", 21));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Ventas", 22));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Traspasos", 23));

            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Recepcion Bup", 24));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Compras Por departamento", 25));
            modulos.Add(new Modulo(Dashboard.DASHBOARD_SUCURSAL, "Contabilidad(Porys)", 26));


            // This is the only entry for the consolidated dashboard, and its name uses a lowercase
            // "multialmacen", unlike CEDIS's "Reporte Multialmacen".
            modulos.Add(new Modulo(Dashboard.DASHBOARD_CONSOLIDADO, "Reporte multialmacen", 27));

        }

        public int getTag(string dashboard, string nombreModulo)
        {
            // Both comparisons are exact and case-sensitive; the first match wins, and a miss
            // yields null, which is mapped to -1 below. For example, (DASHBOARD_CONSOLIDADO,
            // "Reporte Multialmacen") misses because of the capital M and returns -1.
            int? tag = modulos.Where(m => m.Dashboard == dashboard && m.Nombre == nombreModulo).FirstOrDefault()?.Tag;

            return tag == null ? -1: tag.Value;

        }

        public IEnumerable<Modulo> getModulosCedis()
        {
            // The local list shadows the field, hence this.modulos. Each call returns a new list,
            // so callers cannot change the stored modules through it.
            List<Modulo> modulos = this.modulos.Where(m => m.Dashboard == Dashboard.DASHBOARD_CEDIS).ToList();

            return modulos;
        }

        public IEnumerable<Modulo> getModulosConsolidado()
        {
            List<Modulo> modulos = this.modulos.Where(m => m.Dashboard == Dashboard.DASHBOARD_CONSOLIDADO).ToList();

            return modulos;

        }

        public IEnumerable<Modulo> getModulosSucursal()
        {
            List<Modulo> modulos = this.modulos.Where(m => m.Dashboard == Dashboard.DASHBOARD_SUCURSAL).ToList();

            return modulos;
        }
    }
}
