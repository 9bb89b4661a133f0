/*
 * Moves XmlFactD documents between XML files and objects. getAll downloads the Transferencia/FACTD
 * folder through FtpDocumentoRepository and deserializes each path it returns. save serializes an
 * object into a file in the application base directory and hands back that path so the caller can
 * later pass it to delete. Parsing uses XmlSerializer over a reader with no XML resolver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Model.Entities;

namespace Model.Concrete
{
    public class XmlFactDRepository
    {
        public IEnumerable<XmlFactD> getAll()
        {
            var flFtp = new FtpDocumentoRepository();

            var path = getRemotePath();
            var xmls = flFtp.download(path, "");
            var D3s = new List<XmlFactD>();
            // The null check drops documents that failed to parse. A path that no longer exists
            // yields an empty XmlFactD from deserializeFile and is still added.
            foreach (var xml in xmls)
            {
                var D3 = deserializeFile(xml);
                if (D3 != null)
                {
                    D3s.Add(D3);
                }
            }
            return D3s;
        }

        private XmlFactD deserializeFile(string path)
        {
            var factD = new XmlFactD();
            if (File.Exists(path))
            {
                string xml = File.ReadAllText(path);
                factD = xmlToObject(xml);
            }
            return factD;
        }

        /// <summary>
        /// Returns null and prints the exception to the console when the text is not a valid
        /// XmlFactD document. Both readers are closed in finally whether parsing succeeded or not.
        /// </summary>
        public XmlFactD xmlToObject(string xml)
        {
            StringReader stringReader = null;
            XmlSerializer xmlSerializer = null;
            XmlTextReader xmlReader = null;
            XmlFactD result = null;

            try
            {
                stringReader = new StringReader(xml);
                xmlSerializer = new XmlSerializer(typeof(XmlFactD));
                xmlReader = new XmlTextReader(stringReader);
                // A null resolver keeps the reader from loading external DTDs or entities named in
                // the document.
                xmlReader.XmlResolver = null;
                result = (XmlFactD)xmlSerializer.Deserialize(xmlReader);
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
            var path = "Transferencia/FACTD";
            return path;
        }

        /// <summary>
        /// Returns true whenever WriteAllText completes; a write failure comes out as an exception,
        /// not false. A file with the same name is overwritten.
        /// </summary>
        public bool save(XmlFactD factD, out string path)
        {
            var saved = true;
            var result = convertToXml(factD);
            path = getPath(factD);
            File.WriteAllText(path, result);
            return saved;
        }

        public string convertToXml(XmlFactD factD)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(XmlFactD));
            using (var sww = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sww))
                {
                    serializer.Serialize(writer, factD);
                    xml = sww.ToString();
                }
            }
            return xml;
        }

        /// <summary>
        /// Joins branch number, "FactD" and the header FOLIO, so branch 2 and folio 150 give
        /// 2FactD150.xml. Header must be non-null.
        /// </summary>
        private string getPath(XmlFactD factD)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var xmlName = string.Format("{0}FactD{1}.xml", factD.NumeroSucursal, factD.Header.FOLIO);
            var path = Path.Combine(baseDir, xmlName);
            return path;
        }

        /// <summary>
        /// Does nothing if the file is already gone.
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
