/*
 * Moves XmlCompC documents between XML files and objects. getAll asks FtpDocumentoRepository for
 * the Transferencia/COMPC folder and deserializes each local path it returns. save and delete
 * handle outgoing files beside the application. Parse failures are logged to the console and yield
 * null instead of exceptions.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Model.Concrete
{
    public class XmlCompCRepository
    {
        public IEnumerable<XmlCompC> getAll()
        {
            FtpDocumentoRepository repo = new FtpDocumentoRepository();
            string remotePath = getRemotePath();
            // The second argument is an empty string, and each returned path is then read from
            // local disk.
            IEnumerable<string> paths = repo.download(remotePath, "");
            List<XmlCompC> xmls = new List<XmlCompC>();
            foreach (var path in paths)
            {
                XmlCompC xml = deserializeFile(path);
                // Only parse failures produce null here. A path that no longer exists yields an
                // empty XmlCompC, which is still added.
                if (xml != null)
                {
                    xmls.Add(xml);
                }
            }
            return xmls;
        }

        private XmlCompC deserializeFile(string path)
        {
            XmlCompC xml = new XmlCompC();
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path);
                xml = xmlToObject(text);
            }
            return xml;
        }

        /// <summary>
        /// Logs and returns null when the text is not a valid XmlCompC document. The readers are
        /// declared outside try so finally can close whichever were created.
        /// </summary>
        public XmlCompC xmlToObject(string xml)
        {
            StringReader stringReader = null;
            XmlSerializer serializer = null;
            XmlTextReader reader = null;
            XmlCompC obj = null;
            try
            {
                stringReader = new System.IO.StringReader(xml);
                serializer = new XmlSerializer(typeof(XmlCompC));
                reader = new XmlTextReader(stringReader);
                // Clearing the resolver keeps the reader from fetching external DTDs or entities
                // named in the downloaded text.
                reader.XmlResolver = null;
                obj = (XmlCompC)serializer.Deserialize(reader);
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
            string path = "Transferencia/COMPC";
            return path;
        }

        /// <summary>
        /// Writes to {NumeroSucursal}CompC{FOLIO}.xml in the base directory, so branch 3 with folio
        /// 120 gives 3CompC120.xml. An earlier file is overwritten. The method always returns true
        /// and lets write errors propagate.
        /// </summary>
        public bool save(XmlCompC compC, out string path)
        {
            bool res = true;
            string xml = convertToXml(compC);
            path = getPath(compC);
            File.WriteAllText(path, xml);
            return res;
        }

        public string convertToXml(XmlCompC compC)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(XmlCompC));
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    serializer.Serialize(xmlWriter, compC);
                    xml = textWriter.ToString();
                }
            }
            return xml;
        }

        private string getPath(XmlCompC compC)
        {
            string currentFolder = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = string.Format("{0}CompC{1}.xml", compC.NumeroSucursal, compC.Header.FOLIO);
            string fullPath = Path.Combine(currentFolder, fileName);
            Console.WriteLine("FullPath:" + fullPath);
            return fullPath;
        }

        /// <summary>
        /// Returns false only when deletion throws, and an already missing file counts as success.
        /// </summary>
        public bool delete(string path)
        {
            bool res = true;
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                res = false;
                Console.WriteLine(string.Format("Error: {0}", ex));
            }
            return res;
        }
    }
}
