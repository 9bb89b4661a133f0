using System.Collections.Generic;
using System.Linq;

namespace Model.Entities
{
    /// <summary>
    /// Total row of the stock-and-cost report: stock and amounts summed over its rows.
    /// </summary>
    public class ExistenciasYCostosTotalCodigo : ExistenciasYCostos
    {
        private float importeUltimoCosto;
        private float importeCostoPromedio;
        private float importePrecio1;

        public override float ImporteUltimoCosto { get { return importeUltimoCosto; } }
        public override float ImporteCostoPromedio { get { return importeCostoPromedio; } }
        public override float ImportePrecio1 { get { return importePrecio1; } }

        /// <summary>
        /// Totals registros (articles or earlier totals) under the department's number; the label
        /// is its Descripcion, or its Area for area and grand total rows ("Total ...").
        /// </summary>
        public static ExistenciasYCostosTotalCodigo getBy(IEnumerable<ExistenciasYCostos> registros, Departamento departamento)
        {
            ExistenciasYCostosTotalCodigo total = new ExistenciasYCostosTotalCodigo();
            total.Departamento = departamento.NumeroDepartamento;
            total.Descripcion = departamento.Descripcion ?? departamento.Area;
            total.Exist = registros.Sum(r => r.Exist);
            total.importeUltimoCosto = registros.Sum(r => r.ImporteUltimoCosto);
            total.importeCostoPromedio = registros.Sum(r => r.ImporteCostoPromedio);
            total.importePrecio1 = registros.Sum(r => r.ImportePrecio1);
            return total;
        }
    }
}
