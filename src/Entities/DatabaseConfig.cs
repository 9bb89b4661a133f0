namespace Model.Entities
{
    /// <summary>
    /// Connection settings of one SQL Server database. Numero is the company number that SAE
    /// table names take as suffix; NameDb2 is the linked SAE database.
    /// </summary>
    public class DatabaseConfig
    {
        public string Server { get; set; }
        public string NameDb { get; set; }
        public string NameDb2 { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Numero { get; set; }
    }
}
