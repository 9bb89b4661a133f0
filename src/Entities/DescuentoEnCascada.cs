/*
 * Holds six discount percentages of one order line and works out their combined rate on each read,
 * never storing it. Every setter goes through the private set helper. That helper updates the
 * field and raises PropertyChanged for that discount and for DescuentoEnPorcentaje. It then asks
 * the owning line to raise its own event, so bindings on both objects refresh from one assignment.
 */
using System.ComponentModel;

namespace Model.Entities
{
    /// <summary>
    /// Up to six discounts of a purchase order line applied one after another: 10% and 5% give
    /// 1 - 0.90 × 0.95 = 14.5%. Each change is announced here and as the line's Descuento.
    /// </summary>
    public class DescuentoEnCascada : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed at construction and possibly null; set checks it before notifying.
        /// </summary>
        private readonly AltaOrdenCompraSae_Partida partida;
        private float descuento1;
        private float descuento2;
        private float descuento3;
        private float descuento4;
        private float descuento5;
        private float descuento6;

        public DescuentoEnCascada(AltaOrdenCompraSae_Partida partida)
        {
            this.partida = partida;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        public void notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        private void set(ref float field, float value, string propName)
        {
            // An unchanged value raises no event; the float test is exact, so 5 and 5.0001 still
            // count as different.
            if (value != field)
            {
                field = value;
                notify(propName);
                notify(nameof(DescuentoEnPorcentaje));
                if (partida != null)
                {
                    partida.notify(nameof(AltaOrdenCompraSae_Partida.Descuento));
                }
            }
        }

        public float Descuento1 { get { return descuento1; } set { set(ref descuento1, value, nameof(Descuento1)); } }
        public float Descuento2 { get { return descuento2; } set { set(ref descuento2, value, nameof(Descuento2)); } }
        public float Descuento3 { get { return descuento3; } set { set(ref descuento3, value, nameof(Descuento3)); } }
        public float Descuento4 { get { return descuento4; } set { set(ref descuento4, value, nameof(Descuento4)); } }
        public float Descuento5 { get { return descuento5; } set { set(ref descuento5, value, nameof(Descuento5)); } }
        public float Descuento6 { get { return descuento6; } set { set(ref descuento6, value, nameof(Descuento6)); } }

        /// <summary>
        /// The single percentage equal to the cascade; 0 when every discount is 0.
        /// </summary>
        public float DescuentoEnPorcentaje
        {
            get
            {
                // Two discounts of 20 leave 0.8 × 0.8 = 0.64, so the total is 36, not 40; a
                // discount of 100 makes the product 0 and the result 100 whatever the rest.
                float remaining = (1 - descuento1 / 100) * (1 - descuento2 / 100) * (1 - descuento3 / 100)
                    * (1 - descuento4 / 100) * (1 - descuento5 / 100) * (1 - descuento6 / 100);
                return (1 - remaining) * 100;
            }
        }
    }
}
