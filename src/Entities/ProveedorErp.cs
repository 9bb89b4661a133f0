namespace Model.Entities
{
    /// <summary>
    /// Supplier of the ERP catalogue CATALOGO_PROVEEDORES, which has the same columns as the SAE
    /// table PROV, so it carries ProveedorSae's properties.
    /// </summary>
    public class ProveedorErp : ProveedorSae
    {
    }
}
