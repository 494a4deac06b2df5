/*
 * Shows a station list while the user types in the search bar; tapping a row copies its TenGa into
 * txtGaXuong and hides the list.
 */
using Infra.Common.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoatHanhLyTimGaXuongPage : ChildContentPage
    {
        public SoatHanhLyTimGaXuongPage()
        {
            InitializeComponent();
        }

        void gaXuongListView_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var item = e.Item as Common.Dto.ListGaXuongByTauMobileItem;
            this.txtGaXuong.Text = item.TenGa;
            // Hidden until the search text next changes, which shows it again.
            gaXuongListView.IsVisible = false;
            ((Xamarin.Forms.ListView)sender).SelectedItem = null;
        }

        void searchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            gaXuongListView.IsVisible = true;
            // The refresh is started and ended at once, with no data loaded here.
            this.gaXuongListView.BeginRefresh();
            this.gaXuongListView.EndRefresh();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focuses the entry each time the page appears.
            txtGaXuong.Focus();
        }
    }
}
