/*
 * Lets the user check tickets by scanning a code, either with a pushed camera scanner page or
 * through a platform barcode reader service. Camera results are broadcast with MessagingCenter
 * under "qrcode", and the scanner page then closes itself.
 */
using System;
using System.Threading.Tasks;
using Infra.Common.Services;
using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoatVePage : ChildContentPage
    {

        public SoatVePage()
        {
            InitializeComponent();
            
        }

        private void OpenScanner(object sender, EventArgs e)
        {
            Scanner();
        }

        public async void Scanner()
        {
            var ScannerPage = new ZXingScannerPage
            {

                Title = "Soát vé",
            };
            ScannerPage.OnScanResult += (result) =>
            {
                // Stops scanning first so later frames raise no further results while the page
                // closes.
                ScannerPage.IsScanning = false;
                // Thực hiện tác vụ
                // Vô hiệu hóa Scan

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Sent with the sender typed object, as the hardware reader sends its codes, so
                    // one "qrcode" subscription receives both.
                    MessagingCenter.Send<object, string>(this, "qrcode", result.Text);
                    Task.Delay(1000);
                    Navigation.PopAsync();
                });
            };

            // The result handler above pops this page after sending one result.
            await Navigation.PushAsync(ScannerPage);
        }

        public void StartReader()
        {
            // If no platform registers the service, this is null and the call below does nothing.
            var barCodeService = DependencyService.Get<IBarCodeService>();
            barCodeService?.StartReader();
        }

        private void StartReader(object sender, EventArgs e)
        {
            StartReader();
        }



    }
}
