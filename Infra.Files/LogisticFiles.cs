/*
 * Wraps a LogisticFilesClient built from a server URL and credentials. Thumbnail and status calls
 * are passed straight through, and the class adds lookup by file ID and an upload-then-share step.
 */
using Infra.Files.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Threading.Tasks;

namespace Infra.Files
{
    public class LogisticFiles
    {
        private LogisticFilesClient _client;
        public LogisticFiles(string username, string apiKey, string FileUrl)
        {
            _client = new LogisticFilesClient(FileUrl, username, apiKey);
        }

        public async Task<Stream> GetThumbnail(ResourceInfo file, int width, int height)
        {
            return await _client.GetThumbnail(file, width, height);
        }

        public string GetThumbnailUrl(ResourceInfo file, int width, int height)
        {
            return _client.GetThumbnailUrl(file, width, height);
        }

        /// <summary>
        /// Only the root listing "/" is searched, and First throws InvalidOperationException when
        /// no entry has a matching FileId.
        /// </summary>
        public async Task<ResourceInfo> GetImageInfo(string fileID)
        {
            var resources = await _client.List("/");
            return resources.First(x => x.FileId == fileID);
        }

        /// <summary>
        /// Returns null if the stream cannot seek or the upload reports failure; otherwise returns
        /// the link share created for the uploaded file.
        /// </summary>
        public async Task<PublicShare> UploadFile(string path, string name, Stream stream)
        {
            string g = Guid.NewGuid().ToString("N");
            if (stream.CanSeek)
            {
                // Rewinds the stream so that all of it is sent, even if the caller has already
                // read from it.
                stream.Seek(0, SeekOrigin.Begin);
                string ext = Path.GetExtension(name);
                // Takes the extension from the given name but replaces the rest with a random
                // 32-character hex GUID. For example, "photo.PNG" becomes "img_<hex>.PNG" under
                // the lower-cased path.
                string fileName = "img_" + g + ext;
                string fullPath = Path.Combine(path.ToLower(), fileName);
                bool wasOk = await _client.UploadFile(fullPath, stream);
                if (wasOk)
                {
                    return await _client.ShareWithLink(fullPath, -1, null, OcsBoolParam.None);
                }
            }
            return null;
        }

        public async Task<Status> GetServerStatus()
        {
            // Uses a static call with the client's URL, so the server status is checked without
            // the stored credentials.
            return await LogisticFilesClient.GetServerStatus(_client.Url);
        }

    }

}
