/*
 * In-memory IRegistroHistorialRepository whose per-instance list starts with seven entries: folios
 * 000001 to 000007, with three AltaProducto, two CambioPrecio and two OrdenCompra. save appends to
 * that list and both getHistorial overloads read it; the report methods return empty lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Abstract;
using Model.Entities;
namespace Model.Mock
{
    public class MockRegistroHistorialRepository : IRegistroHistorialRepository
    {
        private List<RegistroHistorial> historial ;
        public MockRegistroHistorialRepository()
        {
            this.historial = new List<RegistroHistorial>();
            // Fecha is taken from DateTime.Now during construction, so all seed entries carry
            // nearly the same timestamp, fixed for the life of the instance.
            this.historial.Add(new RegistroHistorial { Folio = "000001", Usuario = "01", Fecha = DateTime.Now, Tipo = RegistroHistorialTipo.AltaProducto });
            this.historial.Add(new RegistroHistorial { Folio = "000002", Usuario = "01", Fecha = DateTime.Now, Tipo = RegistroHistorialTipo.AltaProducto });
            this.historial.Add(new RegistroHistorial { Folio = "000003", Usuario = "02", Fecha = DateTime.Now, Tipo = RegistroHistorialTipo.AltaProducto });
            this.historial.Add(new RegistroHistorial { Folio = "000004", Usuario = "03", Fecha = DateTime.Now, Tipo = RegistroHistorialTipo.CambioPrecio });
            this.historial.Add(new RegistroHistorial { Folio = "000005", Usuario = "03", Fecha = DateTime.Now, Tipo = RegistroHistorialTipo.CambioPrecio });
            this.historial.Add(new RegistroHistorial { Folio = "000006", Usuario = "03", Fecha = DateTime.Now, Tipo = RegistroHistorialTipo.OrdenCompra });
            this.historial.Add(new RegistroHistorial { Folio = "000007", Usuario = "03", Fecha = DateTime.Now, Tipo = RegistroHistorialTipo.OrdenCompra });
        }
        public IEnumerable<RegistroHistorial> getHistorial()
        {
            return this.historial;
        }


        public IEnumerable<RegistroHistorial> getHistorial(RegistroHistorialTipo tipo)
        {
           // Returns a deferred Where query, so entries saved after the call still appear when the
           // result is enumerated; asking for OrdenCompra on a fresh instance yields folios 000006
           // and 000007.
           return this.historial.Where(h => h.Tipo == tipo);
        }

        public IEnumerable<ReporteAltaProducto> getReporteAltaProductoBy(DateTime day)
        {
            // A new empty list for any day, whatever has been saved.
            return new List<ReporteAltaProducto>();
        }

        public IEnumerable<ReporteCambioPrecio> getReporteCambioPrecioBy(DateTime day)
        {
            return new List<ReporteCambioPrecio>();
        }

        public bool save(RegistroHistorial item)
        {
            this.historial.Add(item);
            return true;
        }
    }
}
