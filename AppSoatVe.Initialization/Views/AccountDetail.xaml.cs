using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.Initialization.Views
{
    /// <summary>
    /// The signed-in staff member's name, phone and photo.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetail : ContentPage
    {
        public AccountDetail()
        {
            InitializeComponent();
        }
    }
}
