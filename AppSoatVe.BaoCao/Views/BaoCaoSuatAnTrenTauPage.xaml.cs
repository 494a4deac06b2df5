/*
 * Code-behind for a page that loads its compiled XAML layout and keeps its list from showing any
 * selected row.
 */
using AppSoatVe.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.BaoCao.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaoCaoSuatAnTrenTauPage : ContentPage
    {
        public BaoCaoSuatAnTrenTauPage()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Clears the tapped row's highlight, then turns selection off, so the list stops selecting
        /// rows after the first tap.
        /// </summary>
        void ListView_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Repeats the same reset when the selection changes.
        /// </summary>
        void ListView_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
