// Stand-in for Android (Android.Content.Context, ContextWrapper), written for this app from its callers. Every
// context of the app (application, activity, service) asks the same system (AndroidDevice).
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string VibratorService = "vibrator";
        public const string DownloadService = "download";
        public const string ClipboardService = "clipboard";

        private static readonly PackageManager Packages = new PackageManager();
        private static readonly Resources DeviceResources = new Resources();
        private static readonly Android.OS.Vibrator Vibrator = new Android.OS.Vibrator();
        private static readonly DownloadManager Downloads = new DownloadManager();
        private static readonly ClipboardManager Clipboard = new ClipboardManager();
        private static readonly ContentResolver Resolver = new ContentResolver();

        public string PackageName => AndroidDevice.PackageName;

        public PackageManager PackageManager => Packages;

        public Context ApplicationContext => Application.Context;

        public Resources Resources => DeviceResources;

        public ContentResolver ContentResolver => Resolver;

        public void StartActivity(Intent intent) => AndroidDevice.StartActivity(intent);

        public void SendBroadcast(Intent intent) => AndroidDevice.SendBroadcast(intent);

        /// <summary>Receivers take it one after the other (none here asks for a permission).</summary>
        public void SendOrderedBroadcast(Intent intent, string receiverPermission) => AndroidDevice.SendBroadcast(intent);

        /// <summary>Registers the receiver for the filter's actions; no sticky broadcast is kept, so this returns null.</summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            AndroidDevice.RegisterReceiver(receiver, filter, this);
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver) => AndroidDevice.UnregisterReceiver(receiver);

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            VibratorService => Vibrator,
            DownloadService => Downloads,
            ClipboardService => Clipboard,
            _ => null
        };

        public Permission CheckSelfPermission(string permission) => AndroidDevice.CheckPermission(permission);
    }

    public class ContextWrapper : Context
    {
    }
}
