// Stand-in for Android's support library (Android.Support.V4: ActivityCompat, ContextCompat, FileProvider), written
// for this app from its callers.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// content://AUTHORITY/NAME/PATH for a file under a root of the provider's file-paths resource (the manifest's
        /// provider of that authority); external-path roots are folders of the shared storage.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!AndroidDevice.Providers.TryGetValue(authority, out string paths))
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            foreach (XElement root in XDocument.Load(paths).Root.Elements("external-path"))
            {
                string folder = Path.GetFullPath(Path.Combine(AndroidDevice.ExternalStorage, (string)root.Attribute("path") ?? "."));
                string relative = Path.GetRelativePath(folder, file.AbsolutePath);
                if (relative != ".." && !relative.StartsWith(".." + Path.DirectorySeparatorChar) && !Path.IsPathRooted(relative))
                    return Android.Net.Uri.Parse($"content://{authority}/{Uri.EscapeDataString((string)root.Attribute("name"))}/"
                        + string.Join("/", relative.Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString)));
            }
            throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }
    }
}
