/*
 * Serializes a BoletinUnico with XmlSerializer into Boletin{Id}.xml in the application base
 * directory, and deletes such files on request. save hands back the path it wrote so the caller
 * can later pass it to delete.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Model.Entities;

namespace Model.Concrete
{
    public class XmlBoletinUnicoRepository
    {
        /// <summary>
        /// Overwrites any file with the same Id. The result is always true, and serialization or
        /// write errors propagate as exceptions.
        /// </summary>
        public bool save(BoletinUnico boletin, out string path)
        {
            bool res = true;
            string xml = convertToXml(boletin);
            path = getPath(boletin);
            File.WriteAllText(path, xml);
            return res;
        }

        public string convertToXml(BoletinUnico boletin)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(BoletinUnico));
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    serializer.Serialize(xmlWriter, boletin);
                    xml = textWriter.ToString();
                }
            }
            return xml;
        }

        private string getPath(BoletinUnico boletin)
        {
            string currentFolder = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = string.Format("Boletin{0}.xml", boletin.Id);
            string fullPath = Path.Combine(currentFolder, fileName);
            return fullPath;
        }

        /// <summary>
        /// Does nothing when the file is absent, and other delete errors propagate.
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
