/*
 * An Android service that registers itself as a clipboard listener when created and reacts when
 * the primary clip changes to plain text. Returning Sticky from OnStartCommand lets the system
 * restart it after it is killed. Binding returns a binder through which an in-process client can
 * reach the running service instance.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace SoatVe.Droid.Receivers
{
    [Service]
    public class BarCodeService : Service, ClipboardManager.IOnPrimaryClipChangedListener
    {
        public override void OnCreate()
        {
            // The listener is added once per creation of the service.
            ClipboardManager cm = GetSystemService(ClipboardService) as ClipboardManager;
            cm.AddPrimaryClipChangedListener(this);
        }

        public override IBinder OnBind(Intent intent)
        {
            return new BarcodeServiceBinder(this);
        }

        [Obsolete]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public void OnPrimaryClipChanged()
        {
            ClipboardManager cm = GetSystemService(ClipboardService) as ClipboardManager;
            // Text is read only when a clip exists and its description lists plain text.
            if (cm.HasPrimaryClip && cm.PrimaryClip.Description.HasMimeType("text/plain"))
            {
                string clipboardText = cm.Text;

                // Only text starting with the fixed six-character marker is considered, and
                // Substring(6) removes exactly that marker.
                if (clipboardText.StartsWith("@d$vn%"))
                {
                    string barCode = cm.Text.Substring(6);
                }
            }
        }

        /// <summary>
        /// Bound clients cast the IBinder to this type and call GetDemoService to get the service
        /// object directly.
        /// </summary>
        public class BarcodeServiceBinder : Binder
        {
            BarCodeService service;

            public BarcodeServiceBinder(BarCodeService service)
            {
                this.service = service;
            }

            public BarCodeService GetDemoService()
            {
                return service;
            }
        }
    }
}
