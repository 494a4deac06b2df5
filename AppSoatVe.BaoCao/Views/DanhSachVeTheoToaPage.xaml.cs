/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.BaoCao.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachVeTheoToaPage : ContentPage
    {
        public DanhSachVeTheoToaPage()
        {
            // Builds the XAML-defined content; named elements are null before this call.
            InitializeComponent();
        }
    }
}
