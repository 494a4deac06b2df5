/*
 * Code-behind for a XAML-compiled Xamarin.Forms page whose list handlers clear the selection and
 * set selection mode to None, so rows stay unhighlighted.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.BaoCao.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaoCaoDoanTauTongHopPage : ContentPage
    {
        public BaoCaoDoanTauTongHopPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }

        /// <summary>
        /// Both handlers do the same reset, so a tap or a selection change both end with no row
        /// selected.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
