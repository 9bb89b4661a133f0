/*
 * Declares the RegistroHistorial log: list all entries or those of one RegistroHistorialTipo, save
 * an item, and build reports of product registrations and price changes for a given DateTime day.
 */
using System;
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface IRegistroHistorialRepository
    {
        IEnumerable<RegistroHistorial> getHistorial();
        /// <summary>
        /// RegistroHistorialTipo numbers its members from 1, so a default tipo of 0 matches none of
        /// its named members.
        /// </summary>
        IEnumerable<RegistroHistorial> getHistorial(RegistroHistorialTipo tipo);
        bool save(RegistroHistorial item);
        IEnumerable<ReporteAltaProducto> getReporteAltaProductoBy(DateTime day);
        IEnumerable<ReporteCambioPrecio> getReporteCambioPrecioBy(DateTime day);
    }
}
