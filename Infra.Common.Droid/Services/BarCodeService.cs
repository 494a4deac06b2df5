/*
 * Drives a barcode reader purely through system broadcasts: each method fills an Intent with a
 * fixed action and integer extras and sends it from the application context, with no reply
 * awaited. StartReader sends an open broadcast followed by a trigger broadcast. StopReader repeats
 * that trigger action with EXTRA_INT_DATA2 set to 0 instead of 1, and CloseReader uses a separate
 * close action with its own handle values.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Infra.Common.Services;
using Java.Lang;
using Xamarin.Forms.Platform.Android;
using static Android.Views.ViewTreeObserver;

[assembly: Xamarin.Forms.Dependency(typeof(Infra.Common.Droid.Services.BarCodeService))]
namespace Infra.Common.Droid.Services
{
    public class BarCodeService : IBarCodeService
    {
        public void CloseReader()
        {
            Intent intent = new Intent();

            intent.SetAction("kr.co.bluebird.android.bbapi.action.BARCODE_CLOSE");
            intent.PutExtra("EXTRA_HANDLE", 11);
            intent.PutExtra("EXTRA_INT_DATA3", 11);

            Android.App.Application.Context.SendBroadcast(intent);
        }

        public void StartReader()
        {
            Intent intent = new Intent();

            intent.SetAction("kr.co.bluebird.android.bbapi.action.BARCODE_OPEN");
            intent.PutExtra("EXTRA_INT_DATA3", 10);
            Android.App.Application.Context.SendBroadcast(intent);

            // The same Intent is reused, so this second broadcast still carries the
            // EXTRA_INT_DATA3 set above, now set again to the same value, along with the new
            // handle and trigger extras.
            intent.SetAction("kr.co.bluebird.android.bbapi.action.BARCODE_SET_TRIGGER");
            intent.PutExtra("EXTRA_HANDLE", 10);
            intent.PutExtra("EXTRA_INT_DATA2", 1);
            intent.PutExtra("EXTRA_INT_DATA3", 10);
            Android.App.Application.Context.SendBroadcast(intent);


        }

        public void StopReader()
        {
            Intent intent = new Intent();

            intent.SetAction("kr.co.bluebird.android.bbapi.action.BARCODE_SET_TRIGGER");
            intent.PutExtra("EXTRA_HANDLE", 10);
            intent.PutExtra("EXTRA_INT_DATA2", 0);
            intent.PutExtra("EXTRA_INT_DATA3", 10);

            Android.App.Application.Context.SendBroadcast(intent);
        }
    }
}
