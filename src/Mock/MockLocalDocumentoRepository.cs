/*
 * Copies files between LocalPath and a folder under the application's base directory. upload puts
 * one file into LocalPath. download copies every file in LocalPath into the named subfolder, using
 * getDestPath to build that target and create it if needed. In both cases an existing target file
 * is deleted first, so copies overwrite.
 */
using Model.Abstract;
using System;
using System.Collections.Generic;
using System.IO;

namespace Model.Mock
{
    public class MockLocalDocumentoRepository : IDocumentoRepository
    {
        public string LocalPath { get; set; } = @"C:\Xamarin\LocalTarget";

        public IEnumerable<string> download(string targetFolderServer, string folderDownload)
        {

            List<string> resultado = new List<string>();

            // Only files directly inside LocalPath are taken, not those in subfolders. The
            // returned list holds the source paths, and any I/O error here propagates to the
            // caller.
            string [] files = Directory.GetFiles(LocalPath);

            foreach (var file in files)
            {
                string dest = getDestPath(file, folderDownload);

                if (File.Exists(dest))
                {
                    File.Delete(dest);
                }

                File.Copy(file, dest);

                resultado.Add(file);
            }

            return resultado;
        }


        public bool upload(string pathFileToUpload, string targetFolderServer = "")
        {
            bool result = false;

            string fileName = Path.GetFileName(pathFileToUpload);
            string fileDest = $@"{LocalPath}\{fileName}";



            // A failure is written to the console and reported as false instead of being thrown.
            try
            {
                if (File.Exists(fileDest))
                {
                    File.Delete(fileDest);
                }

                File.Copy(pathFileToUpload, fileDest);

                result = true;

            }catch(Exception e)
            {
                Console.WriteLine("Error: {0}", e);
            }

            return result;
        }

        private string getDestPath(string file, string folderName)
        {
            string fileName = Path.GetFileName(file);
            string executablePath = AppDomain.CurrentDomain.BaseDirectory;
            // The path is built with backslashes, and the folder is created if missing so that
            // File.Copy has a target.
            string folder = $@"{executablePath}\{folderName}\";

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }




            string destPath = $"{folder}{fileName}";

            return destPath;
        }

    }
}
