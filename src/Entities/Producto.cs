namespace Model.Entities
{
    /// <summary>
    /// A product as the registration screens build it. The sections start null; callers create
    /// them.
    /// </summary>
    public class Producto
    {
        public DatosGenerales DatosGenerales { get; set; }
        public PreciosYControl PreciosYControl { get; set; }
        public RegistroYAcumulados RegistroYAcumulados { get; set; }
        public DatosAdicionales DatosAdicionales { get; set; }
    }
}
