/*
 * Serializes a DiaSalida with XmlSerializer to Salida{Id}.xml in the application base directory,
 * and removes such files later. save reports the written path through its out parameter so delete
 * can use it.
 */
using Model.Entities;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Model.Concrete
{
    public class XmlDiaSalidaRepository
    {
        /// <summary>
        /// Always returns true. An existing file with the same Id is overwritten, and I/O or
        /// serialization errors propagate.
        /// </summary>
        public bool save(DiaSalida salida, out string path)
        {
            bool res = true;
            string xml = convertToXml(salida);
            path = getPath(salida);
            File.WriteAllText(path, xml);
            return res;
        }

        /// <summary>
        /// Serializes through an XmlWriter over a StringWriter and returns the text without
        /// touching the disk.
        /// </summary>
        public string convertToXml(DiaSalida salida)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(DiaSalida));
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    serializer.Serialize(xmlWriter, salida);
                    xml = textWriter.ToString();
                }
            }
            return xml;
        }

        private string getPath(DiaSalida salida)
        {
            string currentFolder = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = string.Format("Salida{0}.xml", salida.Id);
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
