// Stand-in for MonkeyCache.FileStore: one process-wide barrel of JSON files, one file per key.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace MonkeyCache.FileStore
{
    /// <summary>
    /// Only Get, Add, Empty and EmptyAll are declared here, unlike MonkeyCache's IBarrel, which
    /// also offers members such as Exists, IsExpired and EmptyExpired.
    /// </summary>
    public interface IBarrel
    {
        T Get<T>(string key);
        void Add<T>(string key, T data, TimeSpan expireIn);
        void Empty(params string[] key);
        void EmptyAll();
    }

    public class Barrel : IBarrel
    {
        static readonly object creation = new object();
        static Barrel current;

        /// <summary>Names the barrel's folder; only the value at the first use of Current counts.</summary>
        public static string ApplicationId { get; set; }

        public static IBarrel Current
        {
            get
            {
                lock (creation)
                {
                    if (current == null)
                    {
                        if (string.IsNullOrEmpty(ApplicationId))
                            throw new ArgumentException("Barrel.ApplicationId must be set before Barrel.Current is used.");
                        // APPSOATVE_DATA moves the data folder (default: the user's local application data).
                        var root = Environment.GetEnvironmentVariable("APPSOATVE_DATA");
                        if (string.IsNullOrEmpty(root))
                            root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                        current = new Barrel(Path.Combine(root, ApplicationId));
                    }
                    return current;
                }
            }
        }

        class Entry
        {
            public DateTime ExpirationDate { get; set; }
            public string Contents { get; set; }
        }

        readonly string folder;
        readonly object files = new object();

        Barrel(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        string FileOf(string key) =>
            Path.Combine(folder, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key))) + ".json");

        /// <summary>Returns the entry even when it has expired; default(T) when there is none.</summary>
        public T Get<T>(string key)
        {
            string text;
            lock (files)
            {
                var file = FileOf(key);
                if (!File.Exists(file))
                    return default(T);
                text = File.ReadAllText(file);
            }
            var entry = JsonConvert.DeserializeObject<Entry>(text);
            return entry?.Contents == null ? default(T) : JsonConvert.DeserializeObject<T>(entry.Contents);
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var text = JsonConvert.SerializeObject(new Entry
            {
                ExpirationDate = DateTime.UtcNow.Add(expireIn),
                Contents = JsonConvert.SerializeObject(data)
            });
            lock (files)
            {
                var file = FileOf(key);
                File.WriteAllText(file + ".tmp", text);
                File.Move(file + ".tmp", file, true);
            }
        }

        public void Empty(params string[] key)
        {
            lock (files)
            {
                foreach (var k in key)
                    File.Delete(FileOf(k));
            }
        }

        public void EmptyAll()
        {
            lock (files)
            {
                foreach (var file in Directory.GetFiles(folder, "*.json"))
                    File.Delete(file);
            }
        }
    }
}
