namespace Model.Entities
{
    public class ConfiguracionMultialmacen
    {
        public int AlmacenDefault { get; set; }
        public int ReplicacionAutomatica { get; set; }
        public bool EsSucursal { get; set; }

        /// <summary>
        /// The stored column: 1 means active, any other value inactive.
        /// </summary>
        public int MultialmacenActivado { get; set; }

        /// <summary>
        /// The same value as MultialmacenActivado, read and written as a bool.
        /// </summary>
        public bool IsMultialmacenActivado
        {
            get { return MultialmacenActivado == 1; }
            set { MultialmacenActivado = value ? 1 : 0; }
        }
    }
}
