/*
 * Code-behind for a compiled XAML page that, on any tap or selection in a list, clears the
 * selected item and turns off selection on that list.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
namespace AppSoatVe.BaoCao.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaoCaoPage : Infra.Common.Views.ChildContentPage
    {

        public BaoCaoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Once SelectionMode is None, the list stops taking new selections, so rows no longer stay
        /// highlighted.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
        /// <summary>
        /// Setting SelectedItem to null here can raise this event again with a null item.
        /// </summary>
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
