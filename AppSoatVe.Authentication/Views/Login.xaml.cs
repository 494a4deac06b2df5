using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Infra.Common.Services;

namespace AppSoatVe.Authentication.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each handler sets the other button to the opposite state, keeping the pair mutually
        /// exclusive; only RdbNhanVienTau's state binds to IsCheckedNVTau.
        /// </summary>
        private void RdbNhanVienTau_Checked(object sender, System.EventArgs e)
        {
            RdbNhanVienGa.IsChecked = !RdbNhanVienTau.IsChecked;
        }

        private void RdbNhanVienGa_Checked(object sender, System.EventArgs e)
        {
            RdbNhanVienTau.IsChecked = !RdbNhanVienGa.IsChecked;
        }

        protected override void OnAppearing()
        {
            DependencyService.Get<ISoundService>().ChangeStatusBar();
            base.OnAppearing();
        }


    }
}
