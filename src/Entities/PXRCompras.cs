namespace Model.Entities
{
    /// <summary>
    /// Pending quantity (PXR) left on a linked line after a document takes some of it: an order
    /// line when a purchase receives it, a purchase line when a return gives it back.
    /// </summary>
    public class PXRCompras
    {
        /// <param name="cantidad">Quantity this document applies to the linked line.</param>
        /// <param name="pxr">Quantity still pending on the linked line before this document.</param>
        public PXRCompras(float cantidad, float pxr)
        {
            // 10 pending and 4 received leave 6; receiving more than is pending leaves 0.
            float pendiente = pxr - cantidad;
            CantidaAActualizar = pendiente < 0 ? 0 : pendiente;
        }

        /// <summary>
        /// New PXR to write on the linked line.
        /// </summary>
        public float CantidaAActualizar { get; private set; }
    }
}
