/*
 * Code-behind for a Xamarin.Forms page whose list handlers clear the selected row and switch
 * selection off after a tap or selection.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.BaoCao.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaoCaoDoanhThuDoanTauTheoGaPage : ContentPage
    {
        public BaoCaoDoanhThuDoanTauTheoGaPage()
        {
            InitializeComponent();
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Clearing SelectedItem here raises ItemSelected again with a null item, and this handler
        /// just clears it once more.
        /// </summary>
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
