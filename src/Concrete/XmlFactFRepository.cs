/*
 * Converts XmlFactF documents between XML text, files and objects. getAll downloads everything
 * under Transferencia/FACTF via FtpDocumentoRepository and turns each returned path into an
 * object. save writes one object to the application base directory and returns that path through
 * the out parameter for delete. XmlSerializer does both directions, and the reading side disables
 * the XML resolver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Model.Entities;

namespace Model.Concrete
{
    public class XmlFactFRepository
    {
        public IEnumerable<XmlFactF> getAll()
        {
            var flFtp = new FtpDocumentoRepository();

            var path = getRemotePath();
            var xmls = flFtp.download(path, "");
            var F3s = new List<XmlFactF>();
            // Only parse failures come back null and are skipped here. A path missing on disk
            // still produces an empty XmlFactF, which is added to the list.
            foreach (var xml in xmls)
            {
                var F3 = deserializeFile(xml);
                if (F3 != null)
                {
                    F3s.Add(F3);
                }
            }
            return F3s;
        }

        private XmlFactF deserializeFile(string path)
        {
            var factF = new XmlFactF();
            if (File.Exists(path))
            {
                string xml = File.ReadAllText(path);
                factF = xmlToObject(xml);
            }
            return factF;
        }

        /// <summary>
        /// On malformed or mismatched XML, the exception is printed to the console and null is
        /// returned. The finally block closes both readers in every case.
        /// </summary>
        public XmlFactF xmlToObject(string xml)
        {
            StringReader stringReader = null;
            XmlSerializer xmlSerializer = null;
            XmlTextReader xmlReader = null;
            XmlFactF result = null;

            try
            {
                stringReader = new StringReader(xml);
                xmlSerializer = new XmlSerializer(typeof(XmlFactF));
                xmlReader = new XmlTextReader(stringReader);
                // With no resolver, external DTDs and entities referenced by the document are not
                // fetched.
                xmlReader.XmlResolver = null;
                result = (XmlFactF)xmlSerializer.Deserialize(xmlReader);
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
            var path = "Transferencia/FACTF";
            return path;
        }

        /// <summary>
        /// The result is true whenever the write finishes, because File.WriteAllText throws on
        /// failure instead of returning. Saving the same branch and folio again overwrites the
        /// earlier file.
        /// </summary>
        public bool save(XmlFactF factF, out string path)
        {
            var saved = true;
            var result = convertToXml(factF);
            path = getPath(factF);
            File.WriteAllText(path, result);
            return saved;
        }

        public string convertToXml(XmlFactF factF)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(XmlFactF));
            using (var sww = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sww))
                {
                    serializer.Serialize(writer, factF);
                    xml = sww.ToString();
                }
            }
            return xml;
        }

        /// <summary>
        /// The name is branch number + "FactF" + header FOLIO, e.g. branch 7 and folio 31 give
        /// 7FactF31.xml. A null Header throws here.
        /// </summary>
        private string getPath(XmlFactF factF)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var xmlName = string.Format("{0}FactF{1}.xml", factF.NumeroSucursal, factF.Header.FOLIO);
            var path = Path.Combine(baseDir, xmlName);
            return path;
        }

        /// <summary>
        /// A path that no longer exists is ignored.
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
