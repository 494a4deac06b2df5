/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
namespace AppSoatVe.BaoCao.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DanhSachVeTheoGaPage : Xamarin.Forms.ContentPage
    {
        public DanhSachVeTheoGaPage()
        {
            // Loads the page's XAML controls; named elements stay null before this call.
            this.InitializeComponent();
        }
    }
}
