/*
 * Page that builds its layout from compiled XAML and keeps its list views from holding a
 * highlighted item after a tap or selection.
 */
using Infra.Common.Views;
using Prism;
using Plugin.Toast;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhanCongLamViecPage : ChildContentPage
    {
        public PhanCongLamViecPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the selection and then sets the mode to None, so later taps leave no row
        /// highlighted.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
        /// <summary>
        /// Setting SelectedItem to null here raises ItemSelected again with a null item; repeating
        /// the reset on that pass changes nothing.
        /// </summary>
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
