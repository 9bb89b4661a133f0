using Model.Entities;
using System;
namespace Model.Abstract
{
    /// <summary>
    /// Storage contract that fills a PreOrdenSylania in place.
    /// </summary>
    public interface IPreOrdenSylaniaRepository
    {
        /// <summary>
        /// Writes consolidated data into preOrden for the range from start to end; it returns
        /// nothing.
        /// </summary>
        void setDatosConsolidados(PreOrdenSylania preOrden, DateTime start, DateTime end);
    }
}
