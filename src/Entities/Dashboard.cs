namespace Model.Entities
{
    /// <summary>
    /// Names of the dashboards that group the modules.
    /// </summary>
    public class Dashboard
    {
        public const string DASHBOARD_CEDIS = "CEDIS";
        public const string DASHBOARD_SUCURSAL = "SUCURSAL";
        public const string DASHBOARD_CONSOLIDADO = "CONSOLIDADO";
    }
}
