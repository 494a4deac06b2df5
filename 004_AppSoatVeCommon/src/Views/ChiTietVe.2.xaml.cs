using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChiTietVe : ContentPage
    {
        public ChiTietVe()
        {
            InitializeComponent();

            // Hides the navigation bar when pushed on a NavigationPage; the XAML header supplies
            // its own back button.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
