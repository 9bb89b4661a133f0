/*
 * Builds qualified table names for the SAE, COI, ERP and Briletec databases from configuration.
 * This lets SQL elsewhere target the right database, linked server and company suffix. Every call
 * creates a new configuration repository and reads the configuration again.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace Model.Concrete
{
    public class FormatTableDatabase
    {
        public static string getTableSae(string nameTable)
        {
            string tableFormat = "";
            SqlConfiguracionRepository conRep = new SqlConfiguracionRepository();
            Configuracion conf = conRep.getConfiguracion();
            DatabaseConfig dbConfig = conf.SAE;

            // The name is the database, then dbo, then the table name with the company number
            // appended. For example, NameDb 'SAE', Numero '01' and 'INVE' give SAE.dbo.INVE01.
            tableFormat = string.Format("{0}.dbo.{1}{2}",dbConfig.NameDb, nameTable, dbConfig.Numero);
            return tableFormat;

        }

        public static string getTableCoi(string nameTable)
        {
            string tableFormat = "";
            SqlConfiguracionRepository conRep = new SqlConfiguracionRepository();
            Configuracion conf = conRep.getConfiguracion();
            DatabaseConfigCOI dbConfig = conf.COI;

            // The table name is returned unchanged, without a database or suffix.
            tableFormat = string.Format("{0}", nameTable);
            return tableFormat;

        }

        public static string getLinkedTableErp(string nameTable)
        {
            string tableFormat = "";
            SqlConfiguracionRepository conRep = new SqlConfiguracionRepository();
            Configuracion conf = conRep.getConfiguracion();
            DatabaseConfig dbConfig = conf.LINKED_ERP;

            // Gives a four-part linked-server name with the server in brackets and no company
            // suffix, for example [S].D.dbo.T.
            tableFormat = string.Format("[{0}].{1}.dbo.{2}", dbConfig.Server, dbConfig.NameDb, nameTable);
            return tableFormat;

        }

        /// <summary>
        /// This method uses NameDb2, not NameDb.
        /// </summary>
        public static string getLinkedTableSae(string nameTable)
        {
            string tableFormat = "";
            SqlConfiguracionRepository conRep = new SqlConfiguracionRepository();
            Configuracion conf = conRep.getConfiguracion();
            DatabaseConfig dbConfig = conf.LINKED_ERP;

            // Uses the same linked server as getLinkedTableErp but appends the company number, for
            // example [S].D2.dbo.INVE01 for Numero '01'.
            tableFormat = string.Format("[{0}].{1}.dbo.{2}{3}", dbConfig.Server, dbConfig.NameDb2, nameTable, dbConfig.Numero);
            return tableFormat;

        }

        public static string getTableErp(string nameTable)
        {
            string tableFormat = "";
            // Unlike the other methods, this reads the XML database configuration rather than the
            // SQL one, and it gives a local three-part name.
            XmlDatabaseConfigRepository conRep = new XmlDatabaseConfigRepository();
            DatabaseConfig dbConfig = conRep.getConfig();
            tableFormat = string.Format("{0}.dbo.{1}", dbConfig.NameDb, nameTable);
            return tableFormat;

        }

        public static string getTableBriletec (string nameTable)
        {
            string tableFormat = "";
            SqlConfiguracionRepository conRep = new SqlConfiguracionRepository();
            Configuracion conf = conRep.getConfiguracion();
            DatabaseConfig dbConfig = conf.BRILETEC;

            // Uses the BRILETEC section in linked-server form, without a company suffix.
            tableFormat = string.Format("[{0}].{1}.dbo.{2}", dbConfig.Server, dbConfig.NameDb, nameTable);
            return tableFormat;
        }


    }

    
  
}
