/*
 * Builds a new active ("A") per-warehouse stock row for a product and warehouse, with zero
 * existence, stock limits and pending purchases, and VERSION_SINC stamped with local time.
 */
using Model.Entities;
using System;

namespace Model.Services
{
    public class FactoryProductoService
    {
        public static MULT createMULT(Producto producto, ALMACENES almacen)
        {
            MULT record = new MULT
            {
                CVE_ALM = almacen.CVE_ALM,
                CTRL_ALM = "",
                STATUS = "A",
                CVE_ART = producto.DatosGenerales.Clave,
                EXIST = 0,
                STOCK_MAX = 0,
                STOCK_MIN = 0,
                COMP_X_REC = 0,
                UUID = null,
                VERSION_SINC = DateTime.Now
            };


            return record;
        }
    }
}
