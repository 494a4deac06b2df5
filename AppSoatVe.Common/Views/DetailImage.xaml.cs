using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.Common.Views
{
    /// <summary>
    /// Full-screen viewer of a ticket's photos, swiped one at a time.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailImage : ContentPage
    {
        public DetailImage()
        {
            InitializeComponent();
        }
    }
}
