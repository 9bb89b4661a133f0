namespace Model.Entities
{
    public class ConfiguracionMInventarioRotativo
    {
        /// <summary>
        /// Both customers start as "998", matching the defaults described below. Both sellers start
        /// empty, not null.
        /// </summary>
        public ConfiguracionMInventarioRotativo() {
            ClienteDevolucion = "998";
            ClienteRemision = "998";
            VendedorDevolucion = "";
            VendedorRemision = "";
        }
        /// <summary>
        /// Es el número del cliente que se le asigna a la Remision, por default 998
        /// </summary>
        public string ClienteRemision { get; set; }

        /// <summary>
        /// Es el número del cliente que se le asigna a la Devolución, por default 998
        /// </summary>
        public string ClienteDevolucion { get; set; }

        /// <summary>
        /// Es el numero de vendedor
        /// </summary>
        public string VendedorRemision { get; set; }

        /// <summary>
        /// Es el numero de vendedor
        /// </summary>
        public string VendedorDevolucion { get; set; }
    }
}
