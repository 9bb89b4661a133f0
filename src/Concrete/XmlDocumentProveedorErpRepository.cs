/*
 * Converts ProveedorErp objects to and from XML with XmlSerializer, both as strings and as files
 * at paths the caller gives. fileXmlToObject reads a file and hands its text to xmlToObject, which
 * turns any failure into a logged null.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Model.Concrete
{
    public class XmlDocumentProveedorErpRepository : IDocumentProveedorErpRepository
    {
        /// <summary>
        /// Overwrites the file at path, and returns true whenever it does not throw.
        /// </summary>
        public bool saveAsXml(ProveedorErp proveedor, string path)
        {
            bool res = true;
            string xml = convertToXml(proveedor);
            File.WriteAllText(path, xml);
            return res;
        }

        public string convertToXml(ProveedorErp proveedor)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(ProveedorErp));
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    serializer.Serialize(xmlWriter, proveedor);
                    xml = textWriter.ToString();
                }
            }
            return xml;
        }

        /// <summary>
        /// A null result means either that the file does not exist or that its content could not be
        /// deserialized.
        /// </summary>
        public ProveedorErp fileXmlToObject(string path)
        {
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path);
                return xmlToObject(text);
            }
            else return null;
        }

        public ProveedorErp xmlToObject(string xml)
        {
            // The readers are declared outside try so finally can close whichever were created
            // before a failure.
            StringReader stringReader = null;
            XmlSerializer serializer = null;
            XmlTextReader reader = null;
            ProveedorErp obj = null;
            try
            {
                stringReader = new System.IO.StringReader(xml);
                serializer = new XmlSerializer(typeof(ProveedorErp));
                reader = new XmlTextReader(stringReader);
                // External DTDs and entities referenced by the input are not resolved.
                reader.XmlResolver = null;
                obj = (ProveedorErp)serializer.Deserialize(reader);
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
    }
}
