/*
 * Converts XmlCompO documents between XML text and objects. getAll requests the
 * Transferencia/COMPO folder from FtpDocumentoRepository, reads each local path it returns and
 * keeps every result that is not null. save and delete manage files in the application base
 * directory. Deserialization errors are written to the console instead of thrown.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Model.Concrete
{
    public class XmlCompORepository
    {
        public IEnumerable<XmlCompO> getAll()
        {
            FtpDocumentoRepository repo = new FtpDocumentoRepository();
            string remotePath = getRemotePath();
            IEnumerable<string> paths = repo.download(remotePath, "");
            List<XmlCompO> xmls = new List<XmlCompO>();
            // An absent file deserializes to a new empty XmlCompO and passes the null check, so
            // the list can hold default objects.
            foreach (var path in paths)
            {
                XmlCompO xml = deserializeFile(path);
                if (xml != null)
                {
                    xmls.Add(xml);
                }
            }
            return xmls;
        }

        private XmlCompO deserializeFile(string path)
        {
            XmlCompO xml = new XmlCompO();
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path);
                xml = xmlToObject(text);
            }
            return xml;
        }

        /// <summary>
        /// Any exception, from a parse error or from the XmlSerializer constructor, is logged and
        /// becomes a null result. Both readers are closed in finally.
        /// </summary>
        public XmlCompO xmlToObject(string xml)
        {
            StringReader stringReader = null;
            XmlSerializer serializer = null;
            XmlTextReader reader = null;
            XmlCompO obj = null;
            try
            {
                stringReader = new System.IO.StringReader(xml);
                serializer = new XmlSerializer(typeof(XmlCompO));
                reader = new XmlTextReader(stringReader);
                // Disabling the resolver stops external DTD or entity references in the text from
                // being loaded.
                reader.XmlResolver = null;
                obj = (XmlCompO)serializer.Deserialize(reader);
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
           string path = "Transferencia/COMPO";
            return path;
        }

        /// <summary>
        /// Writes to {NumeroSucursal}CompO{FOLIO}.xml, so branch 1 with folio 7 becomes
        /// 1CompO7.xml. A file already there is overwritten, and the method returns true unless an
        /// exception escapes.
        /// </summary>
        public bool save(XmlCompO compO, out string path)
        {
            bool res = true;
            string xml = convertToXml(compO);
            path = getPath(compO);
            File.WriteAllText(path, xml);
            return res;
        }

        public string convertToXml(XmlCompO compO)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(XmlCompO));
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    serializer.Serialize(xmlWriter, compO);
                    xml = textWriter.ToString();
                }
            }
            return xml;
        }

        private string getPath(XmlCompO compO)
        {
            string currentFolder = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = string.Format("{0}CompO{1}.xml", compO.NumeroSucursal, compO.Header.FOLIO);
            string fullPath = Path.Combine(currentFolder, fileName);
            return fullPath;
        }

        /// <summary>
        /// Catches delete errors and reports them as false, while a path that does not exist
        /// returns true.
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
