using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Infra.Common.Views;
using AppSoatVe.SoatVe.ViewModels;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LichSuSoatVePage : ChildContentPage
    {
        /// <summary>
        /// Code-behind only loads the XAML; all screen state and commands come from the bound view
        /// model.
        /// </summary>
        public LichSuSoatVePage()
        {
            InitializeComponent();
        }
    }
}
