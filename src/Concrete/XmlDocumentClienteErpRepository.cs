/*
 * Converts ClienteErp objects to and from XML with XmlSerializer, both as strings and as files at
 * paths the caller gives. fileXmlToObject reads a file and hands its text to xmlToObject, which
 * turns any failure into a logged null.
 */
using System.Xml.Serialization;
using System.IO;
using System;
using System.Xml;
using Model.Abstract;
using Model.Entities;

namespace Model.Concrete
{
    public class XmlDocumentClienteErpRepository : IDocumentClienteErpRepository
    {
        /// <summary>
        /// Overwrites the file at path, and returns true whenever it does not throw.
        /// </summary>
        public bool saveAsXml(ClienteErp cliente, string path)
        {
            bool res = true;
            string xml = convertToXml(cliente);
            File.WriteAllText(path, xml);
            return res;
        }

        public string convertToXml(ClienteErp cliente)
        {
            string xml = "";
            XmlSerializer serializer = new XmlSerializer(typeof(ClienteErp));
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    serializer.Serialize(xmlWriter, cliente);
                    xml = textWriter.ToString();
                }
            }
            return xml;
        }

        /// <summary>
        /// A null result means either that the file does not exist or that its content could not be
        /// deserialized.
        /// </summary>
        public ClienteErp fileXmlToObject(string path)
        {
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path);
                return xmlToObject(text);
            }
            else return null;
        }

        public ClienteErp xmlToObject(string xml)
        {
            // The readers are declared outside try so finally can close whichever were created
            // before a failure.
            StringReader stringReader = null;
            XmlSerializer serializer = null;
            XmlTextReader reader = null;
            ClienteErp obj = null;
            try
            {
                stringReader = new System.IO.StringReader(xml);
                serializer = new XmlSerializer(typeof(ClienteErp));
                reader = new XmlTextReader(stringReader);
                // External DTDs and entities referenced by the input are not resolved.
                reader.XmlResolver = null;
                obj = (ClienteErp)serializer.Deserialize(reader);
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
