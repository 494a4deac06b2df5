/*
 * Code-behind for a Xamarin.Forms page that loads its XAML and keeps list rows from staying
 * selected: both list handlers clear the sending ListView's SelectedItem and switch its
 * SelectionMode to None, so after the first tap or selection the list no longer highlights rows.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.BaoCao.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaoCaoDoiTuongHanhKhachTrenTauPage : ContentPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BaoCaoDoiTuongHanhKhachTrenTauPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }

        /// <summary>
        /// Xử lý cho ItemTapped
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Xử lí khi item được chọn
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
