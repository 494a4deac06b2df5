/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Infra.PhotoCamera.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectMediaFile : ContentPage
    {
        public SelectMediaFile()
        {
            // Builds the XAML-declared controls, which don't exist before this call.
            InitializeComponent();
        }
    }
}
