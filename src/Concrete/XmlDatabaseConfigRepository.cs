/*
 * Loads and stores the ERP database connection settings as a small XML file at
 * AppConfig.PathConfigDbErp. The file holds a config element with server, database, username,
 * password and numero children. save writes them in that order and getConfig reads them back by
 * position, so both methods must keep the same order.
 */
using System.Xml.Serialization;
using System;
using System.Xml;
using Model.Entities;
using Model.Abstract;

namespace Model.Concrete
{
    public class XmlDatabaseConfigRepository : IDatabaseConfigRepository
    {
        public DatabaseConfig getConfig()
        {
            string path = AppConfig.PathConfigDbErp;
            DatabaseConfig config = this.getConfigFromXml(path);

            return config;
        }

        private DatabaseConfig getConfigFromXml(string path)
        {
            DatabaseConfig config = new DatabaseConfig();
            XmlDocument root = new XmlDocument();
            root.XmlResolver = null;
            root.Load(path);
            // Children are taken by index, not by name. A reordered, missing or extra node such as
            // a comment shifts the mapping, and fewer than five children throws. Load and lookup
            // errors are not caught here.
            XmlNode configNode = root.GetElementsByTagName("config")[0];
            XmlNodeList configList = configNode.ChildNodes;            
            config.Server = configList[0].InnerText;
            config.NameDb = configList[1].InnerText;
            config.UserName = configList[2].InnerText;
            config.Password = configList[3].InnerText;
            config.Numero = configList[4].InnerText;

            return config;
        }

        public bool save(DatabaseConfig config)
        {
            string path = AppConfig.PathConfigDbErp;
            bool result = this.save(path, config);
            return result;
        }

        /// <summary>
        /// Builds a fresh document instead of editing the existing file, so anything else in that
        /// file is lost. The password is written as plain element text. Returns false and logs if
        /// building or saving throws.
        /// </summary>
        private bool save(string path, DatabaseConfig config)
        {
            bool result = true;
            try
            {
                XmlDocument root = new XmlDocument();
                XmlNode configNode = root.CreateElement("config");
                root.AppendChild(configNode);

                XmlNode serverNode = root.CreateElement("server");
                serverNode.InnerText = config.Server;
                configNode.AppendChild(serverNode);

                XmlNode databaseNode = root.CreateElement("database");
                databaseNode.InnerText = config.NameDb;
                configNode.AppendChild(databaseNode);

                XmlNode usernameNode = root.CreateElement("username");
                usernameNode.InnerText = config.UserName;
                configNode.AppendChild(usernameNode);

                XmlNode passwordNode = root.CreateElement("password");
                passwordNode.InnerText = config.Password;
                configNode.AppendChild(passwordNode);

                XmlNode numeroNode = root.CreateElement("numero");
                numeroNode.InnerText = config.Numero;
                configNode.AppendChild(numeroNode);

                root.Save(path);
            }
            catch (Exception ex)
            {
                result = false;
                Console.WriteLine("Error al generar XML: {0}", ex);             
            }
            return result;
        }
    }
}
