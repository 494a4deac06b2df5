/*
 * Page whose list handlers clear any selection and switch selection off after a tap, and which
 * calls the platform's ChangeStatusBar each time it appears.
 */
using Infra.Common.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.Common.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TimVe : ContentPage
	{
		public TimVe ()
		{
			InitializeComponent ();
		}

		private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			(sender as ListView).SelectedItem = null;
			(sender as ListView).SelectionMode = ListViewSelectionMode.None;
		}

		/// <summary>
		/// Setting SelectedItem to null raises ItemSelected again; the second pass just repeats the
		/// same reset.
		/// </summary>
		private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			(sender as ListView).SelectedItem = null;
			(sender as ListView).SelectionMode = ListViewSelectionMode.None;
		}

		protected override void OnAppearing()
		{
			DependencyService.Get<ISoundService>().ChangeStatusBar();

			base.OnAppearing();
		}
	}
}
