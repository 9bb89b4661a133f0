/*
 * Holds company identity and file-path settings as plain strings, all null until assigned;
 * RutaLogoEmpresa, RutaLogoSucursal and RutaReportes keep paths as text, with no check that they
 * exist.
 */
namespace Model.Entities
{
    public class DatosEmpresa
    {
        public string Nombre { get; set; }
        public string Calle { get; set; }
        public string Colonia { get; set; }
        public string CodigoPostal { get; set; }
        public string Telefono { get; set; }
        public string Localidad { get; set; }
        public string Estado { get; set; }
        public string Rfc { get; set; }
        public string RutaLogoEmpresa { get; set; }
        public string RutaLogoSucursal { get; set; }
        public string RutaReportes { get; set; }
    }
}
