// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerPage: a page showing the device's camera; each
// code read from a frame while it scans is raised through OnScanResult.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public event ScanResultDelegate OnScanResult;

        /// <summary>The page scans from the moment it is made until this is set to false.</summary>
        public bool IsScanning { get; set; } = true;

        internal void Raise(Result result) => OnScanResult?.Invoke(result);
    }
}
