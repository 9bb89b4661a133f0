/*
 * Lists branch names taken from the stored configuration rather than from a table of its own.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;

namespace Model.Concrete {
    public class SqlSucursalRepository:ISucursalRepository {

        /// <summary>
        /// Retorna las sucursales que tiene la configuracion
        /// </summary>
        /// <returns>Lista de sucursales de la configuracion</returns>
        public IEnumerable<string> getSucursales() {
            // The configuration is loaded again on every call. The result always has three
            // entries, Sucursal1 to Sucursal3 in that order, and each is added as stored, even
            // when empty or null.
            List<string> sucursales = new List<string>();
            SqlConfiguracionRepository configuracionRepository = new SqlConfiguracionRepository();
            Configuracion config = configuracionRepository.getConfiguracion();
            Sucursales sucursalesConfig = config.Sucursales;
            sucursales.Add(sucursalesConfig.Sucursal1);
            sucursales.Add(sucursalesConfig.Sucursal2);
            sucursales.Add(sucursalesConfig.Sucursal3);
            return sucursales;
        }
    }
}
