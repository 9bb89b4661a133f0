namespace Model.Entities
{
    /// <summary>
    /// Taxes of a document line. Rates are percentages (16 means 16%) and apply to the line amount
    /// after its discount; IVA is charged on that amount plus the IEPS.
    /// </summary>
    public static class Impuesto
    {
        /// <summary>
        /// IEPS of the line: (precio * cantidad - descuento) * ieps / 100. For example 10 units at
        /// 10 with 10 of discount and IEPS 8 give 7.2.
        /// </summary>
        public static float CalcularIeps(float precio, float cantidad, float descuento, float ieps)
        {
            float baseImponible = precio * cantidad - descuento;
            return baseImponible * ieps / 100;
        }

        /// <summary>
        /// IVA of the line: (precio * cantidad - descuento + IEPS) * iva / 100. For example 10 units
        /// at 10 with 10 of discount, IEPS 8 and IVA 16 give (90 + 7.2) * 0.16 = 15.552.
        /// </summary>
        public static float CalcularIva(float precio, float cantidad, float descuento, float ieps,
            float iva)
        {
            float baseImponible = precio * cantidad - descuento;
            float importeIeps = CalcularIeps(precio, cantidad, descuento, ieps);
            return (baseImponible + importeIeps) * iva / 100;
        }
    }
}
