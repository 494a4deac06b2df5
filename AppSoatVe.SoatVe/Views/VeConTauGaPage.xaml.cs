/*
 * Compiled-XAML page built on ChildContentPage that adds no logic beyond loading its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Infra.Common.Views;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VeConTauGaPage : ChildContentPage
    {
        public VeConTauGaPage()
        {
            // Builds the controls declared in XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
