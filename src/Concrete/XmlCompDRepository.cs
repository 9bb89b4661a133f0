/*
 * Reads and writes XmlCompD documents as XML. getAll obtains local paths for the
 * Transferencia/COMPD folder through FtpDocumentoRepository, deserializes each and drops those
 * that fail to parse. save writes one document beside the application, and delete removes it.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Model.Concrete
{
    public class XmlCompDRepository
    {
        public IEnumerable<XmlCompD> getAll()
        {
            FtpDocumentoRepository repo = new FtpDocumentoRepository();
            string remotePath = getRemotePath();

            IEnumerable<string> paths = repo.download(remotePath, "");
            List<XmlCompD> xmls = new List<XmlCompD>();
            foreach (var path in paths)
            {
                // A missing file yields an empty XmlCompD rather than null, so it is kept. Only
                // parse failures are filtered out.
                XmlCompD xml = deserializeFile(path);
                if (xml != null)
                {
                    xmls.Add(xml);
                }
            }
            return xmls;
        }

        private XmlCompD deserializeFile(string path)
        {
            XmlCompD xml = new XmlCompD();
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path);
                xml = xmlToObject(text);
            }
            return xml;
        }

        /// <summary>
        /// Logs the exception and returns null for malformed text, and finally closes both readers
        /// either way.
        /// </summary>
        public XmlCompD xmlToObject(string xml)
        {
            StringReader stringReader = null;
            XmlSerializer serializer = null;
            XmlTextReader reader = null;
            XmlCompD obj = null;
            try
            {
                stringReader = new System.IO.StringReader(xml);
                serializer = new XmlSerializer(typeof(XmlCompD));
                reader = new XmlTextReader(stringReader);
                // With no resolver, external DTDs or entities in the input are not fetched.
                reader.XmlResolver = null;
                obj = (XmlCompD)serializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }
            finally
            {
                if (reader != null) { reader.Close(); }
                if (stringReader != null) { stringReader.Close(); }
            }
            return obj;
        }

        private string getRemotePath()
        {
            string path = "Transferencia/COMPD";
            return path;
        }

        /// <summary>
        /// The file name is {NumeroSucursal}CompD{FOLIO}.xml, so branch 2 with folio 45 gives
        /// 2CompD45.xml. An existing file is overwritten, the result is always true, and exceptions
        /// propagate.
        /// </summary>
        public bool save(XmlCompD compD, out string path)
        {
            bool res = true;
            string xml = convertToXml(compD);
            path = getPath(compD);
            File.WriteAllText(path, xml);
            return res;
        }

        public string convertToXml(XmlCompD compD)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(XmlCompD));
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    serializer.Serialize(xmlWriter, compD);
                    xml = textWriter.ToString();
                }
            }
            return xml;
        }

        private string getPath(XmlCompD compD)
        {
            string currentFolder = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = string.Format("{0}CompD{1}.xml", compD.NumeroSucursal, compD.Header.FOLIO);
            string fullPath = Path.Combine(currentFolder, fileName);
            return fullPath;
        }

        /// <summary>
        /// Unlike the COMPC and COMPO repositories, this lets errors from File.Delete reach the
        /// caller. An absent file is simply ignored.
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
