using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.Views
{
    /// <summary>
    /// The app's main page: the menu, and in Detail the page chosen from it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuMasterPage : FlyoutPage
    {
        public MenuMasterPage()
        {
            InitializeComponent();
        }
    }
}
