/*
 * Handles XmlFactR documents as XML files. getAll pulls the Transferencia/FACTR folder through
 * FtpDocumentoRepository and deserializes each path the download returns. save serializes one
 * object to a file in the application base directory and returns its path, which delete later
 * removes. XmlSerializer handles both directions, and reading runs with the XML resolver set to
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Model.Entities;

namespace Model.Concrete
{
    public class XmlFactRRepository
    {
        public IEnumerable<XmlFactR> getAll()
        {
            var flFtp = new FtpDocumentoRepository();

            var path = getRemotePath();
            var xmls = flFtp.download(path, "");
            var R3s = new List<XmlFactR>();
            // A null entry means xmlToObject could not parse the file, and it is left out. A
            // missing path instead yields an empty XmlFactR that is kept.
            foreach (var xml in xmls)
            {
                var R3 = deserializeFile(xml);
                if (R3 != null)
                {
                    R3s.Add(R3);
                }
            }
            return R3s;
        }

        private XmlFactR deserializeFile(string path)
        {
            var factR = new XmlFactR();
            if (File.Exists(path))
            {
                string xml = File.ReadAllText(path);
                factR = xmlToObject(xml);
            }
            return factR;
        }

        /// <summary>
        /// Any deserialization error is written to the console and null is returned. Both readers
        /// are closed in finally regardless of the outcome.
        /// </summary>
        public XmlFactR xmlToObject(string xml)
        {
            StringReader stringReader = null;
            XmlSerializer xmlSerializer = null;
            XmlTextReader xmlReader = null;
            XmlFactR result = null;

            try
            {
                stringReader = new StringReader(xml);
                xmlSerializer = new XmlSerializer(typeof(XmlFactR));
                xmlReader = new XmlTextReader(stringReader);
                // Clearing the resolver stops any external DTD or entity in the text from being
                // loaded.
                xmlReader.XmlResolver = null;
                result = (XmlFactR)xmlSerializer.Deserialize(xmlReader);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
                if (stringReader != null)
                {
                    stringReader.Close();
                }
            }
            return result;
        }
        private string getRemotePath()
        {
            var path = "Transferencia/FACTR";
            return path;
        }

        /// <summary>
        /// True is returned once WriteAllText succeeds; errors propagate as exceptions. An existing
        /// file for the same branch and folio is replaced.
        /// </summary>
        public bool save(XmlFactR factR, out string path)
        {
            var saved = true;
            var result = convertToXml(factR);
            path = getPath(factR);
            File.WriteAllText(path, result);
            return saved;
        }

        public string convertToXml(XmlFactR factR)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(XmlFactR));
            using (var sww = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sww))
                {
                    serializer.Serialize(writer, factR);
                    xml = sww.ToString();
                }
            }
            return xml;
        }

        /// <summary>
        /// Branch number, "FactR" and header FOLIO form the name, so branch 3 and folio 88 give
        /// 3FactR88.xml. Header must not be null.
        /// </summary>
        private string getPath(XmlFactR factR)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var xmlName = string.Format("{0}FactR{1}.xml", factR.NumeroSucursal, factR.Header.FOLIO);
            var path = Path.Combine(baseDir, xmlName);
            return path;
        }

        /// <summary>
        /// Missing files are silently skipped.
        /// </summary>
        public void delete(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
