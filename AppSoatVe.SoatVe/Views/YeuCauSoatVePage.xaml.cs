/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML and stops its ListView from
 * keeping a highlighted row when tapped or selected.
 */
using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    /// <summary>
    /// Yêu cầu soát vé
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YeuCauSoatVePage : ChildContentPage
    {
        public YeuCauSoatVePage ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on each tap, clearing the selection and turning selection off.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            //bỏ chọn
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Same reset as the tap handler, for selection changes.
        /// </summary>
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            //bỏ chọn
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
