using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Infra.Common.Views;

namespace AppSoatVe.SoatVe.Views
{
    /// <summary>
    /// The timetable and fares of the loaded train's route, a web page shown in the app.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GioTauGiaVePage : ChildContentPage
    {
        public GioTauGiaVePage()
        {
            InitializeComponent();
        }
    }
}
