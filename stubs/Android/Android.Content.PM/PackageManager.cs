// Stand-in for Android (Android.Content.PM), written for this app from its callers: the installed package is the
// one the host read from the app's AndroidManifest.xml.
using System;
using Android.App;

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    public enum LaunchMode
    {
        SingleTask = 2
    }

    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        /// <summary>The installed package of that name (only the app itself is installed).</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == null || packageName != AndroidDevice.PackageName)
                throw new ArgumentException("Package not installed: " + packageName, nameof(packageName));
            return new PackageInfo(AndroidDevice.VersionName, AndroidDevice.VersionCode);
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string versionName, int versionCode)
        {
            VersionName = versionName;
            VersionCode = versionCode;
        }

        public string VersionName { get; }

        [Obsolete("deprecated")]
        public int VersionCode { get; }
    }
}
