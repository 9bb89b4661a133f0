/*
 * Declares file transfer with a server folder: upload one local file, or download from a server
 * folder into a local folder and get back a sequence of strings.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IDocumentoRepository
    {
        bool upload(string pathFileToUpload, string targetFolderServer);

        IEnumerable<string> download(string targetFolderServer, string targetFolderLocal);
    }
}
