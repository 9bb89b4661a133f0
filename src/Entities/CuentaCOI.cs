namespace Model.Entities
{
    /// <summary>
    /// Account of the COI chart of accounts (CUENTAS table).
    /// </summary>
    public class CuentaCOI
    {
        public string Num_cta { get; set; }
        public string Nombre { get; set; }
        public string Tipo { get; set; }
    }
}
