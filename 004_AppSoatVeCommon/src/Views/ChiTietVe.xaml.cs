using Infra.Common.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.Common.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChiTietVe : ContentPage
	{
		public ChiTietVe ()
		{
			InitializeComponent ();
		}

        protected override void OnAppearing()
        {
            // Runs on every appearance; throws if no ISoundService implementation is registered.
            DependencyService.Get<ISoundService>().ChangeStatusBar();
            base.OnAppearing();
        }
    }
}
