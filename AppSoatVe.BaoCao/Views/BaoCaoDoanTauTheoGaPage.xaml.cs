/*
 * Code-behind for a Xamarin.Forms page whose two list view handlers clear the selected item and
 * then turn selection off, so rows stay unhighlighted.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.BaoCao.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaoCaoDoanTauTheoGaPage : ContentPage
    {
        public BaoCaoDoanTauTheoGaPage()
        {
            InitializeComponent();
        }

        void ListView_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Same reset as the tap handler; once SelectionMode is None, later taps no longer select
        /// rows.
        /// </summary>
        void ListView_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
