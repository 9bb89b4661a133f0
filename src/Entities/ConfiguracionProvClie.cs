/*
 * Two bool switches, false by default, and EmailAvisos, null until set.
 */
namespace Model.Entities
{
    public class ConfiguracionProvClie
    {
        public bool ProveedorAutomatico { get; set; }
        public bool ClienteAutomatico { get; set; }
        public string EmailAvisos { get; set; }
    }
}
