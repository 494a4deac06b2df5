// Stand-in for the railway's file store (the server Infra.Files.LogisticFilesClient talks to): each account's files,
// uploaded into folders, listed, shared by a public link and shrunk to thumbnails. The files of one server run are
// kept in a temporary folder, deleted when the server stops.
using ImageMagick;
using Infra.Files.Types;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;

namespace AppSoatVe.Server.Endpoints
{
    public static class FileEndpoints
    {
        private const string Root = "/files/";

        public class ShareInput
        {
            public string Path { get; set; }
        }

        private sealed class FileStore
        {
            public readonly string Folder = Directory.CreateTempSubdirectory("appsoatve-files-").FullName;
            /// <summary>
            /// The id of each file or folder listed or uploaded, by its full path.
            /// </summary>
            public readonly Dictionary<string, string> Ids = new Dictionary<string, string>();
            /// <summary>
            /// The file each public link's token shares.
            /// </summary>
            public readonly Dictionary<string, string> Shares = new Dictionary<string, string>();

            public string IdOf(string path)
            {
                lock (this)
                {
                    if (!Ids.TryGetValue(path, out var id))
                        Ids[path] = id = (Ids.Count + 1).ToString();
                    return id;
                }
            }
        }

        public static void Map(WebApplication app)
        {
            var store = new FileStore();
            app.Lifetime.ApplicationStopped.Register(() => Directory.Delete(store.Folder, true));
            var contentTypes = new FileExtensionContentTypeProvider();

            app.MapGet(Root + "status", () => new Status { Installed = true, Version = "1.0" });

            // The body is stored at path, replacing a file there; the folders on the way are made.
            app.MapPut(Root + "upload", async (string path, HttpContext ctx, ServerState s) =>
            {
                var file = PathOf(store, s, ctx, path);
                if (file == null)
                    return Refused(ctx);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                using (var target = File.Create(file))
                    await ctx.Request.Body.CopyToAsync(target);
                store.IdOf(file);
                return Results.Created();
            });

            // Files and folders directly inside path, by name.
            app.MapGet(Root + "list", (string path, HttpContext ctx, ServerState s) =>
            {
                var folder = PathOf(store, s, ctx, path);
                if (folder == null)
                    return Refused(ctx);
                if (!Directory.Exists(folder))
                    return Results.NotFound();
                return Results.Json(Directory.EnumerateFileSystemEntries(folder).OrderBy(x => x, StringComparer.Ordinal)
                    .Select(x => new ResourceInfo { FileId = store.IdOf(x), Name = System.IO.Path.GetFileName(x) }).ToList());
            });

            // A public link to a file of the account: anyone holding it can read the file.
            app.MapPost(Root + "share", (ShareInput input, HttpContext ctx, ServerState s) =>
            {
                var file = PathOf(store, s, ctx, input.Path);
                if (file == null)
                    return Refused(ctx);
                if (!File.Exists(file))
                    return Results.NotFound();
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                lock (store)
                    store.Shares[token] = file;
                return Results.Json(new PublicShare { Url = ctx.Request.Scheme + "://" + ctx.Request.Host + Root + "s/" + token });
            });

            app.MapGet(Root + "s/{token}", (string token) =>
            {
                string file;
                lock (store)
                    store.Shares.TryGetValue(token, out file);
                return file == null ? Results.NotFound() : Results.File(file, ContentTypeOf(contentTypes, file));
            });

            // An image of the account shrunk to fit width x height.
            app.MapGet(Root + "thumbnail/{fileId}", (string fileId, int width, int height, HttpContext ctx, ServerState s) =>
            {
                var home = PathOf(store, s, ctx, "/");
                if (home == null)
                    return Refused(ctx);
                string file;
                lock (store)
                    file = store.Ids.Where(x => x.Value == fileId && x.Key.StartsWith(home, StringComparison.Ordinal)).Select(x => x.Key).FirstOrDefault();
                if (file == null || !File.Exists(file))
                    return Results.NotFound();
                using (var image = new MagickImage(file))
                {
                    image.Thumbnail(new MagickGeometry((uint)width, (uint)height));
                    return Results.Bytes(image.ToByteArray(), ContentTypeOf(contentTypes, file));
                }
            });
        }

        /// <summary>
        /// The full path of path in the files (home folder) of the account the request signs in with (Basic,
        /// account:apiKey of FileAccounts), or null when it signs in with none or path leaves the account's files.
        /// </summary>
        private static string PathOf(FileStore store, ServerState s, HttpContext ctx, string path)
        {
            if (!AuthenticationHeaderValue.TryParse(ctx.Request.Headers.Authorization, out var header) || header.Scheme != "Basic" || path == null)
                return null;
            string[] account;
            try
            {
                account = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter ?? "")).Split(':', 2);
            }
            catch (FormatException)
            {
                return null;
            }
            string key;
            if (account.Length != 2 || !s.Seed.FileAccounts.TryGetValue(account[0], out key) || key != account[1])
                return null;
            var parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(x => x == "." || x == ".."))
                return null;
            var home = Directory.CreateDirectory(System.IO.Path.Combine(store.Folder, account[0])).FullName;
            return System.IO.Path.Combine(new[] { home }.Concat(parts).ToArray());
        }

        private static IResult Refused(HttpContext ctx)
        {
            ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"files\"";
            return Results.Unauthorized();
        }

        private static string ContentTypeOf(FileExtensionContentTypeProvider types, string file)
            => types.TryGetContentType(file, out var type) ? type : "application/octet-stream";
    }
}
