/*
 * Serializes a VentaBriletec sale with XmlSerializer into a file named after its Id in the
 * application base directory. The caller gets that path back through save's out parameter and
 * passes it to delete to remove the file.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Model.Entities;

namespace Model.Concrete
{
    public class XmlVentaBriletecRepository
    {
        /// <summary>
        /// Returns true once WriteAllText completes, since a write failure throws instead. The file
        /// for an Id that was already saved is overwritten.
        /// </summary>
        public bool save(VentaBriletec venta, out string path)
        {
            var saved = true;
            var result = convertToXml(venta);
            path = getPath(venta);
            File.WriteAllText(path, result);
            return saved;
        }

        public string convertToXml(VentaBriletec venta)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(VentaBriletec));
            using (var sww = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sww))
                {
                    serializer.Serialize(writer, venta);
                    xml = sww.ToString();
                }
            }
            return xml;
        }

        private string getPath(VentaBriletec venta)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Id 42 gives Venta42.xml.
            var xmlName = string.Format("Venta{0}.xml", venta.Id);
            var path = Path.Combine(baseDir, xmlName);
            return path;
        }

        public void delete(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
