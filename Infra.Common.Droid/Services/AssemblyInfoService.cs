/*
 * Gives shared code Android-side app and device facts: the version name and code and package name
 * from the PackageManager, and device id and OS version from the device-info plugin. It also opens
 * the store or app settings pages, checks whether the app is in the foreground, and compares the
 * installed version with one scraped from the store's web page. The store check writes
 * AppStoreVersion, CurrentVersion and UpdateVersionURL into Settings.Current, which other code can
 * read afterwards. The permission methods await a MessagingCenter message named after their
 * request code. The path helpers build non-colliding image file names under external storage.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Infra.Common.Helpers;
using Infra.Common.Services;
using Xamarin.Forms;
using Plugin.DeviceInfo;
using System.Threading.Tasks;
using Android.OS;
using Android;

[assembly: Dependency(typeof(Infra.Common.Droid.Services.AssemblyInfoService))]
namespace Infra.Common.Droid.Services
{
    public class AssemblyInfoService : IAssemblyInfoService
    {
        public string GetAssemblyVersion()
        {
            Context context = Android.App.Application.Context.ApplicationContext;

           PackageInfo pi =  context.PackageManager.GetPackageInfo(context.PackageName, 0);
            string version = pi.VersionName;
            return version;
        }
        [Obsolete]
        public string GetAssemblyBuild()
        {
            Context context = Android.App.Application.Context.ApplicationContext;

            var pi = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            string build = pi.VersionCode.ToString();
            return build;
        }

        public string GetAppName()
        {
            Context context = Android.App.Application.Context;

            return context.PackageName;

        }


        /// <summary>
        /// GetMyMemoryState fills the passed record for the calling process. Any importance other
        /// than Foreground, including merely visible, counts as background.
        /// </summary>
        public bool isApplicationInTheBackground()
        {
            var appProcessInfo = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(appProcessInfo);
            return appProcessInfo.Importance != Importance.Foreground;
        }

        public void OpenAppStore(string url)
        {
            try
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                // SetFlags replaces any existing flags before the others are added. NewTask is
                // needed because the activity is started from the application context rather than
                // from an activity. If no app can handle the URL, the exception is swallowed and
                // nothing opens.
                intent.SetFlags(ActivityFlags.ClearTop);
                intent.AddFlags(ActivityFlags.NoHistory);
                intent.AddFlags(ActivityFlags.NewTask);

                Android.App.Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }

        /// <summary>
        /// Blocks on an HTTP GET of the store URL plus the package name, then looks for the first
        /// node whose inner HTML is exactly "Current Version". It reads the version text two levels
        /// inside that node's next sibling. If no such node exists, AppStoreVersion keeps whatever
        /// value Settings.Current already held. Any exception, including a missing child node,
        /// returns false.
        /// </summary>
        public bool IsLatestVersion()
        {
            try
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    var response = client.GetAsync(Infra.Common.Config.Configuration.Store_url + GetAppName())
                        .GetAwaiter().GetResult();
                    var doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                    var versionHeader = doc.DocumentNode.Descendants().FirstOrDefault(x => x.InnerHtml == "Current Version");
                    if (versionHeader != null)
                    {
                        Settings.Current.AppStoreVersion = versionHeader.NextSibling.ChildNodes[0].ChildNodes[0].InnerHtml;
                    }
                }
                Settings.Current.CurrentVersion = GetAssemblyVersion();
                // The three-part comparison only sets the market link. For example, store "1.2.5"
                // against installed "1.2.3" gives "001002005" > "001002003", so the URL is set.
                // The two-part check below compares "001002" with "001002", finds them equal, and
                // returns false.
                if (Settings.Current.AppStoreVersion != null && standarlizeVersion(Settings.Current.AppStoreVersion, 3).CompareTo(standarlizeVersion(Settings.Current.CurrentVersion, 3)) > 0)
                {
                    Settings.Current.UpdateVersionURL = "market://details?id=" + GetAppName();
                }
                if (Settings.Current.AppStoreVersion != null && standarlizeVersion(Settings.Current.AppStoreVersion, 2).CompareTo(standarlizeVersion(Settings.Current.CurrentVersion, 2)) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a fixed-width string so that versions compare correctly as strings. Each of the
        /// first maxnumber dot-separated parts is left-padded with zeros and cut to its last three
        /// characters, and each missing part becomes "000". For example, "1.10" with 3 gives
        /// "001010000", and a part such as "1234" keeps only "234".
        /// </summary>
        private string standarlizeVersion(string version, int maxnumber)
        {
            string result = "";
            string[] vnumbers = version.Split(".");
            for (int i = 0; i < maxnumber; i++)
            {
                if (i < vnumbers.Length)
                {
                    string item = "000" + vnumbers[i];
                    result += item.Substring(item.Length - 3, 3);
                }
                else
                {
                    result += "000";
                }
            }
            return result;
        }

        public string GetDeviceID()
        {
#pragma warning disable 612
            return CrossDeviceInfo.Current.Id;
#pragma warning disable 612
        }

        public void OpenAppSettings()
        {

            // Opens this app's system details page, identified by a package: URI. NewTask is
            // required because the activity is started from the application context.
            var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
            intent.AddFlags(ActivityFlags.NewTask);
            string package = Android.App.Application.Context.PackageName;
            var uri = Android.Net.Uri.FromParts("package", package, null);
            intent.SetData(uri);
             Android.App.Application.Context.StartActivity(intent);
        }

        public string GetOsVersion()
        {
            return CrossDeviceInfo.Current.Version;
        }
        /// <summary>
        /// Runtime permissions exist only from API 23, so older devices and an already granted
        /// permission return true at once. Otherwise the result arrives as a MessagingCenter
        /// message named "100002", matching the request code. Only the first grant entry is
        /// checked, and the handler unsubscribes itself. The returned task stays pending until that
        /// message arrives.
        /// </summary>
        public async Task<bool> CheckAndRequestStoragePermission()
        {
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                if (Initializer.CurrentContext.CheckSelfPermission(Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
                {

                    var tsk = new TaskCompletionSource<bool>();
                    Xamarin.Forms.MessagingCenter.Subscribe<object, Android.Content.PM.Permission[]>(this, "100002", (sender, permission) =>
                    {

                        if (permission[0] == Android.Content.PM.Permission.Granted)
                            tsk.SetResult(true);
                        else
                        {
                            tsk.SetResult(false);
                        }

                        Xamarin.Forms.MessagingCenter.Unsubscribe<object, Android.Content.PM.Permission[]>(this, "100002");
                    });

                    Initializer.CurrentContext.RequestPermissions(new string[] { Manifest.Permission.ReadExternalStorage }, 100002);
                    return await tsk.Task;
                }
                else
                    return true;
            }
            return true;
        }
        /// <summary>
        /// Same flow as the storage check, for the camera permission with message name and request
        /// code "100003".
        /// </summary>
        public async Task<bool> CheckAndRequestCameraPermission()
        {
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                if (Initializer.CurrentContext.CheckSelfPermission(Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                {

                    var tsk = new TaskCompletionSource<bool>();
                    Xamarin.Forms.MessagingCenter.Subscribe<object, Android.Content.PM.Permission[]>(this, "100003", (sender, permission) =>
                    {

                        if (permission[0] == Android.Content.PM.Permission.Granted)
                            tsk.SetResult(true);
                        else
                        {
                            tsk.SetResult(false);
                        }

                        Xamarin.Forms.MessagingCenter.Unsubscribe<object, Android.Content.PM.Permission[]>(this, "100003");
                    });

                    Initializer.CurrentContext.RequestPermissions(new string[] { Manifest.Permission.Camera }, 100003);
                    return await tsk.Task;
                }
                else
                    return true;
            }
            return true;
        }
        /// <summary>
        /// Creates the folder under the external storage root and names the file "IMG_" followed by
        /// the index (omitted when 0) and the current Unix time in milliseconds. An empty extension
        /// becomes "jpg". For example, index 2 with time 12345 and ext "png" gives
        /// "IMG_212345.png", which GetUniquePath then makes unique.
        /// </summary>
        public string GetOutputPath(string path, string ext, long index = 0)
        {
            path = System.IO.Path.Combine(global::Android.OS.Environment.ExternalStorageDirectory.ToString(), path);
            string fileName = null;
            System.IO.Directory.CreateDirectory(path);
            long num = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string numString = index == 0 ? string.Empty : string.Format("{0}", index);
            numString += Math.Abs(num).ToString();

            if (string.IsNullOrWhiteSpace(ext))
                fileName = "IMG_" + numString + ".jpg";
            else
                fileName = "IMG_" + numString + "." + ext;

            return GetUniquePath(path, fileName);
        }
        /// <summary>
        /// Adds ".jpg" when the name has no extension, then tries the bare name and then name_1,
        /// name_2 and so on until no file exists at that path. For example, when "IMG_5.png" is
        /// taken, the result is "IMG_5_1.png".
        /// </summary>
        public string GetUniquePath(string path, string name)
        {
            string ext = System.IO.Path.GetExtension(name);
            if (ext == string.Empty)
                ext = ".jpg";

            name = System.IO.Path.GetFileNameWithoutExtension(name);

            string nname = name + ext;
            int i = 1;
            while (System.IO.File.Exists(System.IO.Path.Combine(path, nname)))
                nname = name + "_" + (i++) + ext;

            return System.IO.Path.Combine(path, nname);
        }
    }
}
