/*
 * Code-behind for a XAML-compiled page; both list view handlers clear the current selection and
 * set the selection mode to None, so rows don't stay highlighted.
 */
using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThietLapPage : ChildContentPage
    {
        public ThietLapPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This does the same reset as ListView_ItemSelected, so either event alone clears the
        /// highlight.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
