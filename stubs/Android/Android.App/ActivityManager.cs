// Stand-in for Android (Android.App.ActivityManager, DownloadManager), written for this app from its callers.
using Android.Content;

namespace Android.App
{
    public enum Importance
    {
        Foreground = 100,
        Cached = 400
    }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>The app's process: in the foreground while its activity is on screen.</summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
            => outState.Importance = AndroidDevice.Foreground ? Importance.Foreground : Importance.Cached;

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; internal set; }
        }
    }

    /// <summary>The download service. Only Enqueue (which the app never calls) would add downloads, so none is known.</summary>
    public class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";

        internal DownloadManager()
        {
        }

        /// <summary>The address of a finished download, null for an id the service doesn't know.</summary>
        public Android.Net.Uri GetUriForDownloadedFile(long id) => null;
    }
}
