using Infra.Common.Config;
using Infra.Files;
using Infra.PhotoCamera.Models;
using System;
using System.IO;
using System.Threading.Tasks;

namespace AppSoatVe.Common.Helpers
{
    /// <summary>
    /// Photos of the passengers' papers (and the staff avatar) live on the file store; the app keeps
    /// their public links.
    /// </summary>
    public static class MediaHelper
    {
        private const string ImageFolder = "/images";

        /// <summary>
        /// The image source to show for a stored link, or the fallback image when there is none.
        /// </summary>
        public static string GetImagePreviewLink(string url, string fallback)
        {
            return string.IsNullOrWhiteSpace(url) ? fallback : url;
        }

        /// <summary>
        /// The link that opens the full image.
        /// </summary>
        public static string GetImageDownloadLink(string url)
        {
            return url;
        }

        /// <summary>
        /// Uploads the photo, shrunk for upload, to the account's file store and shares it. Returns
        /// the public link, or null when the upload fails.
        /// </summary>
        public static async Task<string> UploadImageAsyncNewV2(string maCT, string apiKey, MediaFile file)
        {
            try
            {
                var files = new LogisticFiles(maCT, apiKey, Configuration.File_url);
                using (var stream = file.ResizeForUpload())
                {
                    var share = await files.UploadFile(ImageFolder, Path.GetFileName(file.Path), stream);
                    return share?.Url;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
