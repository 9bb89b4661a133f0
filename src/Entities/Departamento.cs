/*
 * When Descripcion is null, ExistenciasYCostosTotalCodigo.getBy labels the total with Area
 * instead; NumeroDepartamento is text while NumeroReg is an int.
 */
namespace Model.Entities
{
    /// <summary>
    /// Row of the ERP departamentos table.
    /// </summary>
    public class Departamento
    {
        public int NumeroReg { get; set; }
        public string NumeroDepartamento { get; set; }
        public string Descripcion { get; set; }
        public string Area { get; set; }
        public float Iva { get; set; }
        public float Ieps { get; set; }
        public string Usar { get; set; }
    }
}
