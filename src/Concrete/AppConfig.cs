/*
 * Holds file paths, FTP and SMTP settings, read once from the application's appSettings in the
 * static constructor. Each setting has a fallback that is used when its key is missing.
 */
namespace Model.Concrete
{
    public static class AppConfig
    {
        static AppConfig()
        {
            PathConfigDbErp = System.Configuration.ConfigurationManager.AppSettings["PathErp"] ?? "ConfigErp.xml";
            PathXmlRemision = System.Configuration.ConfigurationManager.AppSettings["PathXml"] ?? @"C:\Users\usuario\Documents\Visual Studio 2015\Projects\Sylania\Sylania\bin\Debug\base.xml";
            // bool.Parse and int.Parse throw on a value that is present but malformed. Thrown
            // here, that surfaces as a TypeInitializationException on first use of any AppConfig
            // member.
            IsOld_OS = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["IsOld_OS"] ?? "false");
            UrlFtp = System.Configuration.ConfigurationManager.AppSettings["UrlFtp"] ?? "ftp://203.0.113.10/CEDIS/";
            SmtpHost = System.Configuration.ConfigurationManager.AppSettings["SmtpHost"] ?? "smtp.mail.example";
            SmtpPort = int.Parse(System.Configuration.ConfigurationManager.AppSettings["SmtpPort"] ?? "587");
        }
        public static string PathConfigDbErp { get; set; }
        public static string PathXmlRemision { get; set; }
        public static bool IsOld_OS { get; set; }
        public static string UrlFtp { get; set; }
        public static string SmtpHost { get; set; }
        public static int SmtpPort { get; set; }
    }
}
