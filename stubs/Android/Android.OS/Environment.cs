// Stand-in for Android (Android.OS.Environment), written for this app from its callers: the shared storage is the
// folder sdcard under the data folder (APPSOATVE_DATA).
using System.IO;
using Android.App;

namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDcim = "DCIM";
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(AndroidDevice.ExternalStorage);

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(AndroidDevice.ExternalStorage, type));
    }
}
