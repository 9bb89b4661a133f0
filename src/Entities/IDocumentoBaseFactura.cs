/*
 * Declares a sales document's shape: get-only totals, settable commission and discount, the VEND
 * and ClienteSae it belongs to, and an ObservableCollection of partidas.
 */
using System.Collections.ObjectModel;

namespace Model.Entities
{
    public interface IDocumentoBaseFactura
    {
        float Subtotal { get; }
        float TotalDescuento { get; }
        float TotalIva { get; }
        float TotalIeps { get; }
        float Importe { get; }
        float Comision { get; set; }
        float Descuento { get; set; }
        VEND Vend { get; set; }
        ClienteSae ClienteSae { get; set; }

        /// <summary>
        /// Assigning a new collection through this setter raises no CollectionChanged event; only
        /// adds and removes on the current collection do.
        /// </summary>
        ObservableCollection<IDocumentoBaseFactura_Partida> Partidas { get; set; }
    }
}
