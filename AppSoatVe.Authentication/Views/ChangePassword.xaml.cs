using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.Authentication.Views
{
    /// <summary>
    /// Asks for the current password and the new one twice.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword : ContentPage
    {
        public ChangePassword()
        {
            InitializeComponent();
        }
    }
}
