/*
 * Code-behind for a Xamarin.Forms page that loads its XAML and, whenever a ListView row is tapped
 * or selected, clears the selection and sets the list's selection mode to None.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.BaoCao.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaoCaoHanhKhachLenXuongTauPage : ContentPage
    {
        public BaoCaoHanhKhachLenXuongTauPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// After the first tap, selection mode stays None, so later taps no longer highlight rows.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Clearing SelectedItem here raises this event again with a null item, and the handler
        /// then simply repeats both assignments.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
