/*
 * Collects VentaBriletec sale records for three branches. getAll reads the branch numbers from the
 * SQL configuration and asks getAllBy for each branch in the order 1, 2, 3. getAllBy downloads
 * that branch's remote folder through FtpDocumentoRepository and turns each local file's XML into
 * an entity. The repository only reads: save always throws.
 */
using Model.Abstract;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Model.Concrete
{
    public class FtpVentaBriletecRepository : IVentaBriletecRepository
    {
        public bool save(Entities.VentaBriletec venta)
        {
            // Writing sales is not supported, so callers can only use getAll.
            throw new NotSupportedException();
        }
        public IEnumerable<Entities.VentaBriletec> getAll()
        {
            // Configuration is read fresh on every call, so a change to the branch numbers takes
            // effect on the next call.
            var configuracion = getConfig();
            var lista = new List<Entities.VentaBriletec>();
            var ventasSuc1 = getAllBy(configuracion.Sucursales.Sucursal1);
            var ventasSuc2 = getAllBy(configuracion.Sucursales.Sucursal2);
            var ventasSuc3 = getAllBy(configuracion.Sucursales.Sucursal3);
            // Lists are appended in branch order, so all of Sucursal1's sales come before
            // Sucursal2's, then Sucursal3's.
            lista.AddRange(ventasSuc1);
            lista.AddRange(ventasSuc2);
            lista.AddRange(ventasSuc3);
            return lista;
        }

        List<Entities.VentaBriletec> getAllBy(string sucursal)
        {
            var documentoRepo = new FtpDocumentoRepository();
            var remoteFolder = getFolder(sucursal);
            // The returned values are checked with File.Exists and read from disk by
            // deserializeFile, so they must be local file paths.
            var listaPath = documentoRepo.download(remoteFolder, "");
            var lista = new List<Entities.VentaBriletec>();
            foreach (var path in listaPath)
            {
                Entities.VentaBriletec venta = deserializeFile(path);
                // Only a failed parse in xmlToObject yields null here, so unreadable files are
                // dropped without stopping the loop.
                if (venta != null)
                {
                    lista.Add(venta);
                }
            }
            return lista;
        }
        Entities.VentaBriletec deserializeFile(string path)
        {
            // A path that no longer exists returns this empty entity rather than null, so it
            // passes the null check in getAllBy and is added to the list.
            var venta = new Entities.VentaBriletec();
            if (File.Exists(path))
            {
                var fileText = File.ReadAllText(path);
                venta = xmlToObject(fileText);
            }
            return venta;
        }
        public Entities.VentaBriletec xmlToObject(string xml)
        {
            StringReader stringReader = null;
            XmlSerializer serializer = null;
            XmlTextReader reader = null;
            Entities.VentaBriletec Document = null;
            try
            {
                stringReader = new System.IO.StringReader(xml);
                serializer = new XmlSerializer(typeof(Entities.VentaBriletec));
                reader = new XmlTextReader(stringReader);
                // A null XmlResolver keeps the reader from resolving external entities or DTDs
                // referenced by the file's XML.
                reader.XmlResolver = null;
                Document = (Entities.VentaBriletec)serializer.Deserialize(reader);
            }
            catch (Exception e)
            {
                // Any failure, such as malformed XML or an unexpected root element, is written to
                // the console, and the method returns null.
                Console.WriteLine("Error: {0}", e);
            }
            finally
            {
                // Closing in finally releases both readers whether deserialization succeeded or
                // threw.
                if (reader != null)
                {
                    reader.Close();
                }
                if (stringReader != null)
                {
                    stringReader.Close();
                }
            }
            return Document;
        }
        Entities.Configuracion getConfig()
        {
            var sqlConfRepo = new SqlConfiguracionRepository();
            var configuracion = sqlConfRepo.getConfiguracion();
            return configuracion;
        }
        string getFolder(string numeroSucursal)
        {
            var ventasfolder = "Transferencia/VentaBriletec";
            // For branch "3" this gives "Transferencia/VentaBriletec/3".
            string remoteFolder = String.Format("{0}/{1}", ventasfolder, numeroSucursal);
            return remoteFolder;
        }
    }
}
