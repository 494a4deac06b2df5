/*
 * Installs a downloaded app package once the DownloadManager reports completion, but only for the
 * download whose id was stored in the static downloadReference. The stored id starts at -2, while
 * a broadcast with no id extra yields -1, so neither the default nor a missing extra can trigger
 * an install.
 */
using Android.App;
using Android.Content;

namespace SoatVe.Droid.Receivers
{
    [BroadcastReceiver]
    [IntentFilter(new[] { DownloadManager.ActionDownloadComplete })]
    public class UpdateReceiver : BroadcastReceiver
    {
        public static long downloadReference = -2;
        public static string downloadingVersion = "";
        public override void OnReceive(Context context, Intent intent)
        {
            long id = intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1);
            if (downloadReference == id)
            {
                Intent installIntent = new Intent(Android.Content.Intent.ActionView);
                var downloadManager = (DownloadManager)context.GetSystemService(Context.DownloadService);
                installIntent.SetDataAndType(downloadManager.GetUriForDownloadedFile(downloadReference), "application/vnd.android.package-archive");
                // The new-task flag is needed because the activity is started from a receiver
                // context, not from an activity.
                installIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission); // launch activity as new task, allowed to read the package
                context.StartActivity(installIntent);
            }
        }
    }
}
