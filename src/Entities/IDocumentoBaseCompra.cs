/*
 * Declares a purchase document's shape: amounts readable only through getters, a settable
 * suggested discount, and an ObservableCollection of partidas that raises change notifications
 * when lines are added or removed.
 */
using System.Collections.ObjectModel;

namespace Model.Entities
{
    public interface IDocumentoBaseCompra
    {
        float Subtotal { get; }
        float TotalDescuento { get; }
        float TotalIva { get; }
        float TotalIeps { get; }
        float Importe { get; }
        /// <summary>
        /// This is the only amount in the contract with a setter; every total above is get-only.
        /// </summary>
        float DescuentoSugerido { get; set; }

        ObservableCollection<IDocumentoBaseCompra_Partida> Partidas { get; set; }
    }
}
