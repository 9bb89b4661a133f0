/*
 * Exchanges daily exit documents with the current branch's Salidas folder on FTP. getAll downloads
 * each file there and deserializes it into a DiaSalida. save writes a local XML file through
 * XmlDiaSalidaRepository, uploads it and then deletes it. The branch is read from configuration
 * each time a path is needed.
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
    public class FtpDiaSalidaRepository : IDiaSalidaRepository
    {
        public IEnumerable<DiaSalida> getAll()
        {
            FtpDocumentoRepository repository = new FtpDocumentoRepository();
            string folderFtp = getRemotePath();
            // Files are saved in the application's base directory because the local folder is
            // empty.
            IEnumerable<string> paths = repository.download( folderFtp, "");
            var salidas = new List<DiaSalida>();
            foreach (string path in paths)
            {
                DiaSalida salida = deserializeFile(path);
                // deserializeFile returns an empty DiaSalida for a missing file, so this null
                // check only removes documents whose XML did not parse.
                if (salida != null)
                {
                    salidas.Add(salida);
                }
            }

            return salidas;
        }

        private DiaSalida deserializeFile(string path)
        {
            DiaSalida salida = new DiaSalida();
            if (File.Exists(path))
            {
                string xmlFile = File.ReadAllText(path);
                salida = this.xmlToObject(xmlFile);
            }

            return salida;
        }

        public DiaSalida xmlToObject(string xml)
        {
            StringReader strReader = null;
            XmlSerializer serializer = null;
            XmlTextReader xmlReader = null;
            DiaSalida salida = null;

            try
            {
                strReader = new StringReader(xml);
                serializer = new XmlSerializer(typeof(DiaSalida));
                xmlReader = new XmlTextReader(strReader);
                // Turning off the resolver keeps the reader from loading external DTDs or
                // entities.
                xmlReader.XmlResolver = null;
                salida = (DiaSalida)serializer.Deserialize(xmlReader);
            }
            catch (Exception exp)
            {
                // On any error the message goes to the console, and the result stays null.
                Console.WriteLine("Error: {0}", exp);
            }
            finally
            {
                if (xmlReader != null)
                    xmlReader.Close();
                if (strReader != null)
                    strReader.Close();
            }

            return salida;
        }

        /// <summary>
        /// Writes the day's document as XML, uploads it to the folder getAll reads and deletes the
        /// local copy.
        /// </summary>
        public bool save(DiaSalida salida)
        {
            XmlDiaSalidaRepository xmlRepository = new XmlDiaSalidaRepository();
            string path = "";
            bool saved = xmlRepository.save(salida, out path);
            try
            {
                // If the local save fails, the upload is not attempted. If upload throws, the
                // exception propagates after the finally has deleted the local file.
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

            // For example, branch '02' gives Transferencia/Salidas/02.
            string remotePath = string.Format("{0}/{1}", "Transferencia/Salidas", sucursalActual);
            return remotePath;
        }
    }
}
