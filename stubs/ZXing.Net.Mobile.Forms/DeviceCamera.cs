// Stand-in for the device's camera behind ZXing.Net.Mobile.Forms: the host hands in a frame (a PNG
// file); the scanner page or view on screen that is scanning reads it with ZXing.Net.
using System.Linq;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public static class DeviceCamera
    {
        /// <summary>
        /// Hands a frame to the scanner shown on screen. Returns false when no shown scanner is
        /// scanning (the frame is then not read); a frame with no code in it raises nothing.
        /// </summary>
        public static bool HandInFrame(string pngFile)
        {
            var page = ShownPage();
            if (page is ZXingScannerPage scannerPage)
            {
                if (!scannerPage.IsScanning)
                    return false;
                var result = Decode(pngFile);
                if (result != null)
                    scannerPage.Raise(result);
                return true;
            }
            var view = (page as IElementController)?.Descendants().OfType<ZXingScannerView>().FirstOrDefault(v => v.IsScanning);
            if (view == null)
                return false;
            if (view.IsAnalyzing)
            {
                var result = Decode(pngFile);
                if (result != null)
                    view.Raise(result);
            }
            return true;
        }

        static Result Decode(string pngFile)
        {
            var image = Png.Read(pngFile);
            return new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(image.Pixels, image.Width, image.Height, image.Format));
        }

        /// <summary>The page the device shows: the top modal page, else the main page, down through
        /// flyout details (MasterDetailPage is one), navigation stacks and tabs.</summary>
        static Page ShownPage()
        {
            var page = Application.Current?.MainPage;
            if (page == null)
                return null;
            page = page.Navigation.ModalStack.LastOrDefault() ?? page;
            while (true)
            {
                var inner = page switch
                {
                    FlyoutPage flyout => flyout.Detail,
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabbed => tabbed.CurrentPage,
                    _ => null
                };
                if (inner == null)
                    return page;
                page = inner;
            }
        }
    }
}
