/*
 * Declares reading and advancing the last FolioC, with the document type set through the
 * TipoDocumento property.
 */
using Model.Entities;
using System;

namespace Model.Abstract
{
    public interface IFOLIOSCRepository
    {
        FolioC getUltimoFolio();

        bool updateFolio(int numeroFolio, DateTime Fecha);

        TipoDocumentoFolio TipoDocumento { get; set; }
    }
}
