/*
 * Serializes a DiaEntrada with XmlSerializer to Entrada{Id}.xml in the application base directory,
 * and removes such files later. save reports the written path through its out parameter so delete
 * can use it.
 */
using Model.Entities;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace Model.Concrete
{
    public class XmlDiaEntradaRepository
    {
        /// <summary>
        /// Always returns true. An existing file with the same Id is overwritten, and I/O or
        /// serialization errors propagate.
        /// </summary>
        public bool save(DiaEntrada entrada, out string path)
        {
            bool res = true;
            string xml = convertToXml(entrada);
            path = getPath(entrada);
            File.WriteAllText(path, xml);
            return res;
        }

        /// <summary>
        /// Serializes through an XmlWriter over a StringWriter and returns the text without
        /// touching the disk.
        /// </summary>
        public string convertToXml(DiaEntrada entrada)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(DiaEntrada));
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    serializer.Serialize(xmlWriter, entrada);
                    xml = textWriter.ToString();
                }
            }
            return xml;
        }

        private string getPath(DiaEntrada entrada)
        {
            string currentFolder = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = string.Format("Entrada{0}.xml", entrada.Id);
            string fullPath = Path.Combine(currentFolder, fileName);
            return fullPath;
        }

        /// <summary>
        /// Skips missing files, and other delete errors propagate.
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
