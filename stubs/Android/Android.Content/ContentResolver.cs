// Stand-in for Android (Android.Content.ContentResolver), written for this app from its callers: the content a URI
// names is a file of this machine, given by a file: URI or shared by a FileProvider of the app (content:).
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(PathOf(uri));

        /// <summary>The file a file: URI, or a content: URI of a FileProvider of the manifest (content://AUTHORITY/NAME/PATH), names.</summary>
        internal static string PathOf(Android.Net.Uri uri)
        {
            var address = new System.Uri(uri.ToString());
            if (address.IsFile) return address.LocalPath;
            if (address.Scheme == "content" && AndroidDevice.Providers.TryGetValue(address.Authority, out string paths))
            {
                string[] parts = address.AbsolutePath.TrimStart('/').Split('/').Select(System.Uri.UnescapeDataString).ToArray();
                XElement root = XDocument.Load(paths).Root.Elements("external-path").FirstOrDefault(r => (string)r.Attribute("name") == parts[0]);
                if (root != null)
                    return Path.GetFullPath(Path.Combine(new[] { AndroidDevice.ExternalStorage, (string)root.Attribute("path") ?? "." }.Concat(parts.Skip(1)).ToArray()));
            }
            throw new FileNotFoundException("No content provider for " + uri);
        }
    }
}
