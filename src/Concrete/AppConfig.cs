namespace Model.Concrete
{
    /// <summary>
    /// Settings are read once in the static constructor; missing keys fall back to the defaults
    /// given here.
    /// </summary>
    public static class AppConfig
    {
        static AppConfig()
        {
            PathConfigDbErp = System.Configuration.ConfigurationManager.AppSettings["PathErp"] ?? "ConfigErp.xml";
            PathXmlRemision = System.Configuration.ConfigurationManager.AppSettings["PathXml"] ?? @"C:\Users\usuario\Documents\Visual Studio 2015\Projects\Sylania\Sylania\bin\Debug\base.xml";
            // A value that isn't "true" or "false" throws during type initialization.
            IsOld_OS = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["IsOld_OS"] ?? "false");
        }
        public static string PathConfigDbErp { get; set; }
        public static string PathXmlRemision { get; set; }
        public static bool IsOld_OS { get; set; }
    }
}
