/*
 * A Xamarin.Forms page where text changes make a station list visible and tapping a station copies
 * its name into txtGa, then hides and empties the list.
 */
using AppSoatVe.Common.Models;
using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NapDuLieuPage : ChildContentPage
    {
        public NapDuLieuPage()
        {
            InitializeComponent();
        }

        #region Event

        private void gaListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as HanhTrinh;
            txtGa.Text = item.TenGa;
            gaListView.IsVisible = false;
            // With ItemsSource cleared, the list stays empty until something else sets it again,
            // since the text handler only shows it.
            gaListView.ItemsSource = null;
            (sender as ListView).SelectedItem = null;
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            gaListView.IsVisible = true;
            // BeginRefresh sets IsRefreshing, which raises Refreshing and runs any RefreshCommand;
            // EndRefresh clears it straight away so no spinner stays up.
            gaListView.BeginRefresh();
            gaListView.EndRefresh();
        }

        #endregion

        #region Override Method

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focus lets typing start without a tap.
            txtGa.Focus();
        }

        #endregion
    }
}
