using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarCodeScanPage : Infra.Common.Views.ChildContentPage
    {
        public BarCodeScanPage()
        {
            InitializeComponent();
           
            // Device.StartTimer runs the callback on the UI thread every 2 seconds; it keeps
            // repeating while the page is shown, and stops once the page has been left.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                ZXingScannerView1.AutoFocus();
                return Parent != null;
            });

            // The XAML already sets IsTorchOn="True"; toggling here flips whatever state the view
            // holds at this point.
            ZXingScannerView1.ToggleTorch();
        }
        /// <summary>
        /// clears the selection of the listview
        /// </summary>
        void ListView_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// clears the selection of the listview
        /// </summary>
        void ListView_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
