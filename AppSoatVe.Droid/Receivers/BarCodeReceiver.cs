/*
 * Turns scanner decode broadcasts into MessagingCenter messages on the "qrcode" channel. The scan
 * extra is read both as bytes, decoded as UTF-8, and as a string, and each non-null form is sent,
 * so shared code receives the scan text whichever way it arrived.
 */
using System.Text;
using Android.App;
using Android.Content;
using Xamarin.Forms;

namespace SoatVe.Droid.Receivers
{
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { "kr.co.bluebird.android.bbapi.action.BARCODE_CALLBACK_DECODING_DATA" })]
    public class BarCodeReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Android returns null when an extra has the other type, so usually only one of the
            // two branches sends.
            var barcodearray = intent.GetByteArrayExtra("EXTRA_BARCODE_DECODING_DATA");
            if (barcodearray != null)
            {
                // A decoding failure is swallowed, and the string form is still checked below.
                try
                {
                    string barcode = Encoding.UTF8.GetString(barcodearray);
                    MessagingCenter.Send<object, string>(this, "qrcode", barcode);
                }
                catch
                {
                }
            }

            string barcodestring = intent.GetStringExtra("EXTRA_BARCODE_DECODING_DATA");
            if (barcodestring != null)
            {
                MessagingCenter.Send<object, string>(this, "qrcode", barcodestring);
            }
        }
    }
}
