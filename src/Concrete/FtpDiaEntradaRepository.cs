/*
 * Exchanges daily entry documents with the current branch's FTP folder. getAll downloads every
 * file in that folder, deserializes each XML into a DiaEntrada and collects the results. save
 * writes the document to a local XML file, uploads it to the same folder and removes the local
 * file. The folder is derived from the configured current branch on each call.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Model.Concrete
{
    public class FtpDiaEntradaRepository : IDiaEntradaRepository
    {
        public IEnumerable<DiaEntrada> getAll()
        {
            FtpDocumentoRepository repository = new FtpDocumentoRepository();
            string folderFtp = getRemotePath();
            // An empty local folder sends the downloads to the application's base directory.
            IEnumerable<string> paths = repository.download( folderFtp, "");
            var entradas = new List<DiaEntrada>();
            foreach (string path in paths)
            {
                DiaEntrada entrada = deserializeFile(path);
                // A missing file yields an empty DiaEntrada, not null, so only XML that fails to
                // deserialize is dropped here.
                if (entrada != null)
                {
                    entradas.Add(entrada);
                }
            }

            return entradas;
        }

        private DiaEntrada deserializeFile(string path)
        {
            DiaEntrada entrada = new DiaEntrada();
            if (File.Exists(path))
            {
                string xmlFile = File.ReadAllText(path);
                entrada = this.xmlToObject(xmlFile);
            }

            return entrada;

        }

        public DiaEntrada xmlToObject(string xml)
        {

            StringReader strReader = null;
            XmlSerializer serializer = null;
            XmlTextReader xmlReader = null;
            DiaEntrada entrada = null;

            try
            {
                strReader = new StringReader(xml);
                serializer = new XmlSerializer(typeof(DiaEntrada));
                xmlReader = new XmlTextReader(strReader);
                // With no resolver, external DTDs and entities referenced by the XML are not
                // fetched.
                xmlReader.XmlResolver = null;
                entrada = (DiaEntrada)serializer.Deserialize(xmlReader);
            }
            catch (Exception exp)
            {
                // Any parse error is logged and null is returned.
                Console.WriteLine("Error: {0}", exp);
            }
            finally
            {
                if (xmlReader != null)
                    xmlReader.Close();
                if (strReader != null)
                    strReader.Close();
            }

            return entrada;
        }

        /// <summary>
        /// Writes the day's document as XML, uploads it to the folder getAll reads and deletes the
        /// local copy.
        /// </summary>
        public bool save(DiaEntrada entrada)
        {
            XmlDiaEntradaRepository xmlRepository = new XmlDiaEntradaRepository();
            string path = "";
            bool saved = xmlRepository.save(entrada, out path);
            try
            {
                // The && skips the upload when the local save failed. When the FTP upload fails it
                // throws, and the finally still deletes the local file.
                saved = saved && new FtpDocumentoRepository().upload(path, getRemotePath() + "/");
            }
            finally
            {
                xmlRepository.delete(path);
            }
            return saved;
        }

        private string getRemotePath()
        {
            SqlConfiguracionRepository sqlConfigRepository = new SqlConfiguracionRepository();
            Configuracion configuracion = sqlConfigRepository.getConfiguracion();

            string sucursalActual = configuracion.Sucursales.SucursalActual;

            // For example, branch '02' gives Transferencia/Entradas/02, which save follows with a
            // slash.
            string remotePath = string.Format("{0}/{1}", "Transferencia/Entradas", sucursalActual);
            return remotePath;
        }
    }
}
