/*
 * Builds a purchases-by-department report for a date range. It loads purchases (COMPC), returns
 * (COMPD) and the department list. It then emits one row per department with its purchase amount,
 * return amount and discount, a subtotal row after each area's departments, and a final
 * grand-total row tagged "TG". Department rows and total rows share one flat list and differ only
 * by type and description. Each of the three sums matches a line item to a department by checking
 * whether its LIN_PROD contains the trimmed department number.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Model.Concrete
{
    public class SqlComprasPorDepartamentoRepository : IComprasPorDepartamentoRepository
    {
        public IEnumerable<ComprasPorDepartamento> getCompras(DateTime from, DateTime to)
        {
            List<ComprasPorDepartamento> lstComprasPorDepto = new List<ComprasPorDepartamento>();
            SqlCOMPCRepository sqlCompc = new SqlCOMPCRepository(null);
            SqlCOMPDRepository sqlCompd = new SqlCOMPDRepository(null);

            // Purchases and returns cover the same from–to range, so each department row nets
            // against the same period.
            IEnumerable<COMPC> compras = sqlCompc.getBy(from, to);
            IEnumerable<COMPD> devoluciones = sqlCompd.getBy(from, to);

            IEnumerable<Departamento> departamentos = getDepartamentos();

            // Creates one placeholder per distinct Area, in the order each area first appears in
            // the department list. Only its Departamento is used, to drive the loop below and to
            // label the subtotal row; the placeholders themselves are never added to the result.
            List<ComprasPorDepartamentoTotalPartida> totalesPartida =
                departamentos.GroupBy(d => d.Area)
                .Select(grp => new ComprasPorDepartamentoTotalPartida { Departamento = grp.First().Area })
                .ToList();
            float totalGeneral = 0;
            float totalGeneralDescuento = 0;
            float totalGeneralDevolucion = 0;
            foreach (var area in totalesPartida)
            {
                // Takes this area's departments in list order. Example: A1 and A2 in area X and B1
                // in area Y give the rows A1, A2, Total X, B1, Total Y, Total General, with Total
                // X Importe = A1 + A2.
                var deptos = departamentos.Where(d => d.Area.Equals(area.Departamento));
                float total_area = 0;
                float total_descuento_area = 0;
                float total_devolucion_area = 0;
                foreach (var depto in deptos)
                {
                    var dptoPartida = new ComprasPorDepartamentoPartida();
                    dptoPartida.Departamento = depto.NumeroDepartamento;
                    dptoPartida.Descripcion = depto.Descripcion;
                    // Each helper walks every purchase or return line again for this one
                    // department.
                    dptoPartida.Importe = getTotalByDepto(depto.NumeroDepartamento, compras);
                    dptoPartida.Devolucion = getDevolucionByDepto(depto.NumeroDepartamento, devoluciones);
                    dptoPartida.Descuento = getDescuentoByDepto(depto.NumeroDepartamento, compras);
                    lstComprasPorDepto.Add(dptoPartida);
                    total_area += dptoPartida.Importe;
                    total_descuento_area += dptoPartida.Descuento;
                    total_devolucion_area += dptoPartida.Devolucion;
                }

                var totalPartida = new ComprasPorDepartamentoTotalPartida();
                totalPartida.Departamento = area.Departamento;
                totalPartida.Descripcion = string.Format("Total {0}", area.Departamento);
                totalPartida.Importe = total_area;
                totalPartida.Descuento = total_descuento_area;
                totalPartida.Devolucion = total_devolucion_area;
                lstComprasPorDepto.Add(totalPartida);
                // Grand totals are sums of area subtotals, so they equal the sum of all department
                // rows.
                totalGeneral += total_area;
                totalGeneralDescuento += total_descuento_area;
                totalGeneralDevolucion += total_devolucion_area;
            }

            var totalGeneralPartida = new ComprasPorDepartamentoTotalPartida();
            totalGeneralPartida.Departamento = "TG";
            totalGeneralPartida.Descripcion = "Total General";
            totalGeneralPartida.Importe = totalGeneral;
            totalGeneralPartida.Descuento = totalGeneralDescuento;
            totalGeneralPartida.Devolucion = totalGeneralDevolucion;
            lstComprasPorDepto.Add(totalGeneralPartida);
            return lstComprasPorDepto;
        }

        #region private method
        private float getTotalByDepto(string numeroDepartamento, IEnumerable<COMPC> compras)
        {
            float total = 0;
            try
            {
                foreach (COMPC compra in compras)
                {
                    // Matching is by substring on the trimmed number, so department "1" also picks
                    // up lines whose LIN_PROD is "12" or "21". Such a line counts toward every
                    // department whose number it contains.
                    IEnumerable<PAR_COMPC> tmp = compra.Articulos.Where(a => a.LIN_PROD.Contains(numeroDepartamento.Trim()));
                    total += tmp.Sum(a => a.TOT_PARTIDA);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a null Articulos list or a null LIN_PROD, ends the loop.
                // The total accumulated so far is returned instead of the error.
                Console.WriteLine(string.Format("Ex: {0}", e));
            }
            return total;
        }

        private float getDevolucionByDepto(string numeroDepartamento, IEnumerable<COMPD> devoluciones)
        {
            float total = 0;
            try
            {
                foreach (COMPD compra in devoluciones)
                {
                    // Uses the same matching as getTotalByDepto, but over return lines
                    // (PAR_COMPD).
                    IEnumerable<PAR_COMPD> tmp = compra.Articulos.Where(a => a.LIN_PROD.Contains(numeroDepartamento.Trim()));
                    total += tmp.Sum(a => a.TOT_PARTIDA);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Ex: {0}", e));
            }
            return total;
        }

        private float getDescuentoByDepto(string numeroDepartamento, IEnumerable<COMPC> compras)
        {
            float total = 0;
            try
            {
                foreach (COMPC compra in compras)
                {
                    IEnumerable<PAR_COMPC> tmp = compra.Articulos.Where(a => a.LIN_PROD.Contains(numeroDepartamento.Trim()));
                    // Sums the DESCU field of the matched purchase lines instead of TOT_PARTIDA.
                    total += tmp.Sum(a => a.DESCU);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Ex: {0}", e));
            }
            return total;
        }
#endregion
        public IEnumerable<Departamento> getDepartamentos()
        {
            SqlDepartamentoRepository sqlDepartamento = new SqlDepartamentoRepository();
            IEnumerable<Departamento> departamentos = sqlDepartamento.getDepartamentos();
            // getCompras enumerates this result once per area, and ToList gives it an in-memory
            // list to do that.
            return departamentos.ToList();
        }
    }
}
