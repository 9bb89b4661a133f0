/*
 * Moves files between the local machine and an FTP server. upload sends a local file, and Delete
 * removes a remote one. download lists a remote folder, copies each listed file into a local
 * folder and returns the local paths. All requests use the Url, User and Password properties.
 * Remote paths are built by plain string concatenation, so callers must supply folders with the
 * needed slashes.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Model.Concrete
{
    public class FtpDocumentoRepository : IDocumentoRepository
    {
        /// <summary>
        /// The constructor overwrites this default with AppConfig.UrlFtp, so the configured value
        /// is the one used.
        /// </summary>
        public string Url { get; set; } = "ftp://203.0.113.10/CEDIS";
        public string User { get; set; } = "FTP_USER";
        public string Password { get; set; } = "FTP_PASSWORD";


        public FtpDocumentoRepository()
        {
            Url = AppConfig.UrlFtp;
        }

        public bool upload(string pathFileToUpload, string targetFolderServer = "")
        {
            bool uploaded = true;

            try
            {
                string fileName = Path.GetFileName(pathFileToUpload);
                // Url, folder and file name are joined with no separator. For example, Url U,
                // folder 'A/B/' and file 'x.xml' give U + 'A/B/x.xml'.
                string remotePath = string.Format("{0}{1}{2}", Url, targetFolderServer, fileName);
                FtpWebRequest request;
                request = WebRequest.Create(new Uri(remotePath)) as FtpWebRequest;
                
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.UseBinary = true;
                request.UsePassive = true;
                request.KeepAlive = true;
                request.Credentials = new NetworkCredential(this.User, this.Password);
                // Transfers are binary and passive. With KeepAlive, the control connection can be
                // reused by requests that share this group name.
                request.ConnectionGroupName = "group";

                using (FileStream fs = System.IO.File.OpenRead(pathFileToUpload))
                {
                    // The whole file is loaded into memory before it is written to the request
                    // stream.
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    fs.Close();
                    Stream requestStream = request.GetRequestStream();
                    requestStream.Write(buffer, 0, buffer.Length);
                    requestStream.Flush();
                    requestStream.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("ex: {0}", ex));
                uploaded = false;
                // Every failure is logged and turned into a new exception, so the method either
                // returns true or throws; it never returns false.
                throw new System.Exception("Ftp no disponible. Revise su servicio FPT");
            }

            return uploaded;
        }

        public bool Delete(string pathFileToDelete, string targetFolderServer = "")
        {
            string URIFile = string.Format("{0}{1}{2}", Url, targetFolderServer, pathFileToDelete);
            // The Uri is built before the try, so a malformed address throws instead of returning
            // false. A non-ftp scheme returns false.
            Uri uri = new Uri(URIFile);
            bool deleted = true;
            try
            {
                if (uri.Scheme != Uri.UriSchemeFtp)
                {
                    return false;
                }

                FtpWebRequest reqFTP;
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(uri);
                reqFTP.Credentials = new NetworkCredential(this.User, this.Password);
                reqFTP.Method = WebRequestMethods.Ftp.DeleteFile;
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                response.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex);
                deleted = false;
            }

            return deleted;
        }

        public IEnumerable<string> download(string targetFolderServer = "", string targetFolderLocal = "")
        {
            // A failed listing yields an empty list, so nothing is downloaded.
            List<string> filesInftp = getPathFilesInFolderFtp(targetFolderServer);

            List<string> pathsLocales = new List<string>();

            foreach (string file in filesInftp)
            {
                string localPathFile = getLocalPathFile(file, targetFolderLocal);
                // Names rejected by getLocalPathFile are skipped without a download.
                if (localPathFile == null)
                {
                    continue;
                }
                string remotePathFile = getRemotePathFile(file, targetFolderServer);

                bool downloaded = downloadFile(remotePathFile, localPathFile);
                if (downloaded)
                {
                    // Only files written successfully are returned; failed downloads are just
                    // logged.
                    pathsLocales.Add(localPathFile);
                }
            }

            return pathsLocales;
        }

        private bool downloadFile(string pathFileFtp, string pathLocalFile)
        {
            bool downloaded = false;
            try
            {
                using (WebClient request = new WebClient())
                {
                    request.Credentials = new NetworkCredential(this.User, this.Password);
                    // DownloadData holds the full file in memory, and File.Create then replaces
                    // any existing local file at the same path.
                    byte[] fileData = request.DownloadData(pathFileFtp);

                    using (FileStream file = File.Create(pathLocalFile))
                    {
                        file.Write(fileData, 0, fileData.Length);
                        file.Close();
                    }

                    downloaded = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
                downloaded = false;
            }

            return downloaded;
        }

        private string getLocalPathFile(string file, string localFolder)
        {
            // Invalid file name characters include path separators. A listed name such as 'a/b',
            // '.' or '..' is therefore rejected and cannot lead outside the local folder.
            if (string.IsNullOrEmpty(file)
                || file.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || file == "." || file == "..")
            {
                return null;
            }

            // The parts are concatenated as is, so a non-empty localFolder needs a trailing
            // separator. For example, 'in\' and 'x.xml' give the base directory followed by
            // 'in\x.xml'.
            string localPathFile = string.Format("{0}{1}{2}", AppDomain.CurrentDomain.BaseDirectory, localFolder, file);
            return localPathFile;
        }

        private string getRemotePathFile(string file, string remoteFolder)
        {
            // Unlike upload, this inserts a slash between folder and file, so folder 'A' and
            // 'x.xml' give Url + 'A/x.xml'.
            string remotePathFile = string.Format("{0}{1}/{2}", Url, remoteFolder, file);
            return remotePathFile;
        }

        private List<string> getPathFilesInFolderFtp(string folderInServer)
        {
            List<string> fileNames = new List<string>();
            try
            {
                string ftpUrl = string.Format("{0}{1}", Url, folderInServer);
                Uri uri = new Uri(ftpUrl);
                var reqFtp = (FtpWebRequest)FtpWebRequest.Create(uri);
                reqFtp.Credentials = new NetworkCredential(this.User, this.Password);
                reqFtp.Method = WebRequestMethods.Ftp.ListDirectory;

                FtpWebResponse response = (FtpWebResponse)reqFtp.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string file = reader.ReadLine();
                // The listing returns one name per line. Reading stops at the end of the stream or
                // at the first empty line.
                while (!string.IsNullOrEmpty(file))
                {
                    fileNames.Add(file);
                    file = reader.ReadLine();
                }
                reader.Close();
            }
            catch (Exception exp)
            {
                // Errors are logged, and the names read so far are returned.
                Console.WriteLine("Error: {0}", exp);
            }

            return fileNames;
        }
    }
}
