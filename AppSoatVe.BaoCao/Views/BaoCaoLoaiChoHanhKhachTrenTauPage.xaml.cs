/*
 * Xamarin.Forms page code-behind that builds its compiled XAML layout. Both list handlers clear
 * the list's selection and turn selection off, so tapped or selected rows never stay highlighted.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.BaoCao.Views
{
    [SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaoCaoLoaiChoHanhKhachTrenTauPage: ContentPage
    {
        public BaoCaoLoaiChoHanhKhachTrenTauPage()
        {
            InitializeComponent();
        }
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
        /// <summary>
        /// Clearing SelectedItem here raises ItemSelected again with a null item. That second pass
        /// only sets the same null and None values again.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
