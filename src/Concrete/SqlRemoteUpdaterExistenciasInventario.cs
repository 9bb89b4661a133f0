using Model.Abstract;
using Model.Entities;
using System;

namespace Model.Concrete
{
    /// <summary>
    /// Writes the stock, costs and last movement dates of a product into the warehouse table of the
    /// linked ERP (INVEERPnn), through SqlUpdaterInventario; a product missing there is registered
    /// first.
    /// </summary>
    public class SqlRemoteUpdaterExistenciasInventario : IUpdaterExistenciasInventario
    {
        private IUpdaterInventario updaterInventario;

        public SqlRemoteUpdaterExistenciasInventario(ISqlConnectionDB connectionSql = null)
        {
            this.updaterInventario = new SqlUpdaterInventario(connectionSql);
        }

        /// <summary>
        /// Returns false when the row could not be written or the query failed; the error is only
        /// written to the console.
        /// </summary>
        public bool Update(Inve inve, int almacen)
        {
            bool updated = false;
            try
            {
                RegistroHistorialInve registro = new RegistroHistorialInve();
                registro.CVE_ART = inve.CVE_ART;
                registro.EXIST = inve.EXIST;
                registro.COSTO_PROM = inve.COSTO_PROM;
                registro.ULT_COSTO = inve.ULT_COSTO;
                // Dates come as text; one that does not parse stays DateTime.MinValue and is
                // stored as NULL.
                DateTime fecha;
                registro.FCH_ULTCOM = DateTime.TryParse(inve.FCH_ULTCOM, out fecha) ? fecha : DateTime.MinValue;
                registro.FCH_ULTVTA = DateTime.TryParse(inve.FCH_ULTVTA, out fecha) ? fecha : DateTime.MinValue;

                if (!updaterInventario.exist(registro, almacen))
                {
                    updaterInventario.register(registro, almacen);
                }
                updated = updaterInventario.update(registro, almacen);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Ex: {0}", ex));
            }
            return updated;
        }
    }
}
