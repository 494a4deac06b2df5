/*
 * Page code-behind whose list handlers clear the selected row and set the list's selection mode to
 * none after any tap or selection.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppSoatVe.BaoCao.ViewModels;
using Prism.Navigation;

namespace AppSoatVe.BaoCao.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BaoCaoNhomChoHanhKhachTrenTauPage : ContentPage
	{
		public BaoCaoNhomChoHanhKhachTrenTauPage()
		{
			InitializeComponent();
		}

		void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			(sender as ListView).SelectedItem = null;
			(sender as ListView).SelectionMode = ListViewSelectionMode.None;
		}

		/// <summary>
		/// Setting SelectedItem to null raises this event again, and that second pass only repeats
		/// the same clearing.
		/// </summary>
		void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			(sender as ListView).SelectedItem = null;
			(sender as ListView).SelectionMode = ListViewSelectionMode.None;
		}

	}
}
