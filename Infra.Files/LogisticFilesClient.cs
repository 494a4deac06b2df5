using Infra.Files.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Infra.Files
{
    /// <summary>
    /// HTTP client of the file store. Url is the store's root; every call but GetServerStatus
    /// signs in with the account name and its API key.
    /// </summary>
    public class LogisticFilesClient
    {
        private readonly HttpClient _http = new HttpClient();

        public string Url { get; }

        public LogisticFilesClient(string url, string userName, string apiKey)
        {
            Url = url.EndsWith("/") ? url : url + "/";
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + apiKey)));
        }

        private string PathUrl(string action, string path) => Url + action + "?path=" + Uri.EscapeDataString(path);

        /// <summary>
        /// Files and folders directly inside path.
        /// </summary>
        public async Task<List<ResourceInfo>> List(string path)
        {
            var json = await _http.GetStringAsync(PathUrl("list", path));
            return JsonConvert.DeserializeObject<List<ResourceInfo>>(json);
        }

        public string GetThumbnailUrl(ResourceInfo file, int width, int height)
        {
            return Url + "thumbnail/" + Uri.EscapeDataString(file.FileId) + "?width=" + width + "&height=" + height;
        }

        public Task<Stream> GetThumbnail(ResourceInfo file, int width, int height)
        {
            return _http.GetStreamAsync(GetThumbnailUrl(file, width, height));
        }

        /// <summary>
        /// Stores the stream's content at path, replacing a file already there.
        /// </summary>
        public async Task<bool> UploadFile(string path, Stream data)
        {
            var response = await _http.PutAsync(PathUrl("upload", path), new StreamContent(data));
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Makes the file at path readable by anyone holding the returned link. permissions -1
        /// keeps the store's default; a null password shares without one.
        /// </summary>
        public async Task<PublicShare> ShareWithLink(string path, int permissions, string password, OcsBoolParam publicUpload)
        {
            var body = JsonConvert.SerializeObject(new { path, permissions, password, publicUpload });
            var response = await _http.PostAsync(Url + "share", new StringContent(body, Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<PublicShare>(await response.Content.ReadAsStringAsync());
        }

        public static async Task<Status> GetServerStatus(string url)
        {
            using (var http = new HttpClient())
            {
                var json = await http.GetStringAsync((url.EndsWith("/") ? url : url + "/") + "status");
                return JsonConvert.DeserializeObject<Status>(json);
            }
        }
    }
}
