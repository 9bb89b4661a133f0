/*
 * Declares reading and advancing the last FOLIOSF, with the document type set through the
 * TipoDocumento property.
 */
using Model.Entities;
using System;

namespace Model.Abstract
{
    public interface IFOLIOSFRepository
    {
        FOLIOSF getUltimoFolio();

        bool updateFolio(int numeroFolio, DateTime Fecha);

        TipoDocumentoFolioFactura TipoDocumento { get; set; }
    }
}
